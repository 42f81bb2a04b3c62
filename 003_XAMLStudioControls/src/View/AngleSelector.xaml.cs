using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using XAMLStudioControls.Utilities;

namespace XAMLStudioControls.View
{
    /// <summary>
    /// Interaction logic for X, Y, Z angle selectors
    /// </summary>
    public partial class AngleSelector : UserControl
    {

        /// <summary>
        /// Angle init value
        /// </summary>
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register(
            "Angle", typeof (double), typeof (AngleSelector), 
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, AngleChangedCallback));

        /// <summary>
        /// Value property
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
          "Value", typeof(double), typeof(AngleSelector),
          new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// inits the value for the angle selector
        /// </summary>
        public AngleSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set Value
        /// </summary>
        public double Value
        {
            get
            {
                return (double) this.GetValue(ValueProperty);
            }
             set
            {
                this.SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Gets and Sets the properties of the Angle Property
        /// </summary>
        public double Angle
        {
            get
            {
                return (double)this.GetValue(AngleProperty);
            }
            set
            {
                this.SetValue(AngleProperty, value);
          
            }
        }


        /// <summary>
        /// Angle value changed callback
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="args"></param>
        private static void AngleChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var angleSelector = dependencyObject as AngleSelector;
            angleSelector.Value = angleSelector.InitValueFromAngle((double)args.NewValue);
      
        }

        /// <summary>
        /// Gets the Position Vector
        /// </summary>
        private Vector MousePositionVector
        {
            get { return Mouse.GetPosition(this) - new Point(RenderSize.Width / 2, RenderSize.Height / 2); }
        }

        /// <summary>
        /// When mouse is pressed, determine angle
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (MousePositionVector.Length <= RenderSize.Width / 2)
            {
                Focus();
                e.MouseDevice.Capture(this);
                SetAngle();
                e.Handled = true;
            }

            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// When mouse is moved and captured, determine angle
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.MouseDevice.Captured == this)
            {
                SetAngle();
                e.Handled = true;
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!e.MouseDevice.Capture(null))
                SetAngle();

            e.Handled = true;

            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
         
            SetAngle();
            base.OnLostMouseCapture(e);
        }

        /// <summary>
        /// rotates the dial according to new angle position
        /// </summary>
        private void SetAngle()
        {
            var pos = MousePositionVector;
            if (pos.NearZero() || !IsEnabled)
                return;

            var angle = System.Math.Atan2(pos.Y, pos.X) * (180 / System.Math.PI);
            double roundedAngle;
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                roundedAngle = System.Math.Round(angle/15)*15;
            else
                roundedAngle = RoundingHelper.RoundAngle(angle);

            Value = roundedAngle;
            SetSlider(Value);
        }

        /// <summary>
        /// converts angle into angle value
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public double InitValueFromAngle(double angle)
        {
     
            if (angle < 180 && angle > 0)
                return -1 *angle;
            if (angle >= 180 && angle <= 360)
                 return 360 - angle;
            else
                return angle;
        }


        /// <summary>
        /// sets slider for angle calculations
        /// </summary>
        /// <param name="value"></param>
        private void SetSlider(double value)
        {
            if (Value<=0)
            {
                Angle = Value * -1;
            }
            else if (Value>0)
            
               Angle = 360 - Value;
        }
    }
}
