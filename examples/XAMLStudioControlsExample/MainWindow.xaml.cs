/*
 * A WPF example window that lists FilterItem.Filters. When a filter is picked, it activates that
 * filter and applies its colour actions to a SteelBlue brush and to a sample element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using XAMLStudioControls.Enums;
using XAMLStudioControls.Items;

namespace XAMLStudioControlsExample
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            FilterList.ItemsSource = FilterItem.Filters;
        }

        /// <summary>
        /// Activates the picked filter and shows it on a sample brush and element.
        /// </summary>
        private void FilterList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var filter = FilterList.SelectedItem as FilterItem;
            // A cleared selection gives null, and that case is ignored.
            if (filter == null)
                return;
            filter.Activate();
            SampleBrush.Fill = ColorActionItem.DoActions(new SolidColorBrush(Colors.SteelBlue), ColorActionTarget.All);
            // The effect is cleared before DoActions runs, so the element starts from no effect
            // for each newly picked filter.
            SampleElement.Effect = null;
            ColorActionItem.DoActions(SampleElement, ColorActionTarget.All);
        }

        [STAThread]
        private static void Main()
        {
            new Application().Run(new MainWindow());
        }
    }
}
