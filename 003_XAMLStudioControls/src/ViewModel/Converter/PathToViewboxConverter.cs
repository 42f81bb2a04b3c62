/*
 * Loads a XAML resource named by the converter parameter, whose root must be a Viewbox, then gives
 * it a 26-unit margin and uniform stretch. The bound value itself is ignored. A missing parameter
 * or resource leaves the target unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Resources;
using System.Xaml;

namespace XAMLStudioControls.ViewModel.Converter
{
    public class PathToViewboxConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = parameter as string;
            if (string.IsNullOrEmpty(param))
                return Binding.DoNothing;

            // The relative URI is looked up among the application's resources.
            var uri = new Uri(param, UriKind.Relative);
            StreamResourceInfo resourceInfo = Application.GetResourceStream(uri);
            if (null == resourceInfo)
                return Binding.DoNothing;

            Viewbox viewBox;
            // The stream is disposed once the XAML is loaded. A new Viewbox is made on every call,
            // so each target gets its own element.
            using (var stream = resourceInfo.Stream)
                viewBox = (Viewbox)XamlServices.Load(stream);
            viewBox.Margin = new Thickness(26d);
            viewBox.Stretch = Stretch.Uniform;


            return viewBox;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
