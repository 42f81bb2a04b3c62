using System;
using System.Windows;

namespace XAMLStudioControls.Utilities
{
	/// <summary>
	/// A collection of extension methods that you can use to determine whether a double value,
	/// Point or Vector are close to another, target value, within a certain range that is determined
	/// by an internal defined tolerance value.
	/// </summary>
	public static class Tolerances
	{
		/// <summary>
		/// The tolerance value that determine maximum tolerance between values to
		/// consider them "near".
		/// </summary>
		private static readonly double ZeroTolerance = 2.22044604925031E-15;

		/// <summary>
		/// Returns a value that indicates whether this value is near to zero.
		/// </summary>
		/// <param name="value">The value to test.</param>
		/// <returns><value>true</value> if this value is near to zero; otherwise <value>false</value>.</returns>
		public static bool NearZero(this double value)
		{
			// ZeroTolerance is ten times the double machine epsilon of about 2.22E-16. The test is
			// strict, so exactly ZeroTolerance is not near zero, and NaN never is.
			return Math.Abs(value) < ZeroTolerance;
		}

		/// <summary>
		/// Returns a value that indicates whether this value is near to a given value.
		/// </summary>
		/// <param name="value">The value to test.</param>
		/// <param name="compareValue">The target value.</param>
		/// <returns><value>true</value> if this value is near the target; otherwise <value>false</value>.</returns>
		public static bool NearValue(this double value, double compareValue)
		{
			// NearValue(...) should also return true if both values are 0, which
			// can't be tested using the below mathematical test.
			if (value.NearZero() && compareValue.NearZero())
				return true;

			// Normalize the tolerance value to the smaller of the two values.
			return Math.Abs(value - compareValue) < Math.Min(Math.Abs(value), Math.Abs(compareValue)) * ZeroTolerance;
		}

		/// <summary>
		/// Returns a value that indicates whether this Point struct is near to zero.
		/// </summary>
		/// <param name="point">The Point to test.</param>
		/// <returns><value>true</value> if both coordinates are near to zero; otherwise <value>false</value>.</returns>
		public static bool NearZero(this Point point)
		{
			// Each coordinate is tested on its own, so (1E-15, 1E-15) counts as near zero.
			return point.X.NearZero() && point.Y.NearZero();
		}

		/// <summary>
		/// Returns a value that indicates whether this Vector is near to zero.
		/// </summary>
		/// <param name="vector">The vector to test.</param>
		/// <returns><value>true</value> if both components are near to zero; otherwise <value>false</value>.</returns>
		public static bool NearZero(this Vector vector)
		{
			// Same per-component rule as for Point; the vector's length is not used.
			return vector.X.NearZero() && vector.Y.NearZero();
		}
	}
}
