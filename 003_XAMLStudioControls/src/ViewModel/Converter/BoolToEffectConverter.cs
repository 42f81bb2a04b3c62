/*
 * Converts a bool binding value into an effect. True gives a new DropShadowEffect, false gives
 * null, which removes the effect, and a non-bool value leaves the target untouched. An optional
 * string parameter sets the shadow colour, either as '#' plus hex or as a named colour. Conversion
 * is one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace XAMLStudioControls.ViewModel.Converter
{
	internal class BoolToEffectConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null || !(value is bool))
				return Binding.DoNothing;

			var state = (bool) value;

			if (!state)
				return null;

			var result = new DropShadowEffect();

			var color = parameter as string;
			if (null != color)
				result.Color = ProcessColorParameter(color);

			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion

		#region private methods

		/// <summary>
		/// Hex is read as AARRGGBB: "#80FF0000" gives A=0x80, R=0xFF, G=0, B=0. A six-digit code
		/// such as "#FF0000" leaves alpha at 0.
		/// </summary>
		private Color ProcessColorParameter(string colorCode)
		{
			if ('#' == colorCode[0])
			{
				var intValue = int.Parse(colorCode.Substring(1), NumberStyles.AllowHexSpecifier);
				return Color.FromArgb((byte) (intValue >> 24), (byte) (intValue >> 16), (byte) (intValue >> 8),
				                      (byte) (intValue));
			}
			var c = System.Drawing.Color.FromName(colorCode);

			return Color.FromArgb(c.A, c.R, c.G, c.B);

		}

		#endregion
	}
}
