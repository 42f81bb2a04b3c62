using System;

namespace XAMLStudioControls.Utilities
{
	public static class RoundingHelper
	{
		/// <summary>
		/// Converts a given angle to the value that represents that angle rounded to
		/// within the nearest 1/1000 of a degree.
		/// </summary>
		/// <param name="value">The angle, in degrees.</param>
		/// <returns>The value that represents that angle rounded to within the nearest 1/1000 of a degree.</returns>
		public static double RoundAngle(double value)
		{
			// Math.Round defaults to MidpointRounding.ToEven, so an exact midpoint goes to the
			// even digit.
			return Math.Round(value, 3);
		}

		/// <summary>
		/// Converts a given length, in any units, to the value that represents
		/// that length rounded to within the nearest 1/1000 of that unit.
		/// </summary>
		/// <param name="value">The length.</param>
		/// <returns>The rounded length.</returns>
		public static double RoundLength(double value)
		{
			// Same three-decimal precision as RoundAngle, so 12.34567 becomes 12.346.
			return Math.Round(value, 3);
		}
	}
}
