/*
 * Keeps a shared list of colour-adjustment settings and applies the enabled ones to WPF brushes
 * and elements. Each setting is keyed by a target and an action group, and the static
 * CurrentTarget chooses which target Get, Enable and the indexer work on. GetItem finds a setting
 * or creates one on demand, so the list only grows until Detach, Attach or a reset. DoActions
 * returns new solid or gradient brushes with each colour recomputed for the item's group and
 * clamped to 0–255, or gives an element a drop shadow. The static Items instance exposes the list
 * for enumeration and raises the change notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using XAMLStudioControls.Enums;
using Color = System.Windows.Media.Color;

namespace XAMLStudioControls.Items {
	public class ColorActionItem : INotifyPropertyChanged, IEnumerable<ColorActionItem> {
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The event sender is always the shared Items instance, even when this method is called on
		/// another item, so listeners see one source for every change.
		/// </summary>
		protected void OnPropertyChanged(string propertyName) {
			if (PropertyChanged != null)
				PropertyChanged(Items, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Private, so instances come only from the static Items field and from GetItem.
		/// </summary>
		private ColorActionItem() {
		}

		/// <summary>
		/// Shared by all instances; the enumerator, the indexer and every static helper read this
		/// one list.
		/// </summary>
		private static readonly List<ColorActionItem> mActionItems = new List<ColorActionItem>();

		private static ColorActionItem _Items = new ColorActionItem();
		public static ColorActionItem Items {
			get { return _Items; }
		}

		#region ** CurrentTarget

		/// <summary>
		/// Static state read by GetItem, the indexer, Any and CheckTarget, so changing it changes
		/// which settings those calls see.
		/// </summary>
		private static ColorActionTarget _CurrentTarget;
		public static ColorActionTarget CurrentTarget {
			get { return _CurrentTarget; }
			set { _CurrentTarget = value; }
		}

		#endregion

		#region ** Target

		private ColorActionTarget mTarget = default(ColorActionTarget);
		public ColorActionTarget Target {
			get { return mTarget; }
			set { mTarget = value; }
		}

		#endregion

		#region ** ActionGroup

		private ColorActionGroup mActionGroup = default(ColorActionGroup);
		public ColorActionGroup ActionGroup {
			get { return mActionGroup; }
			set { mActionGroup = value; }
		}

		#endregion

		#region ** IsEnabled

		private bool mIsEnabled;
		[DefaultValue(false)]
		public bool IsEnabled {
			get { return mIsEnabled; }
			set { mIsEnabled = value; }
		}
		#endregion

		#region ** Action

		private ColorAction mAction = default(ColorAction);
		public ColorAction Action {
			get { return mAction; }
			set { mAction = value; }
		}

		#endregion

		#region ** CustomColor

		private Color mCustomColor;
		[DefaultValue(typeof(Color), "Black")]
		public Color CustomColor {
			get { return mCustomColor; }
			set { mCustomColor = value; }
		}

		#endregion

		#region ** Red

		private int mRed;
		[DefaultValue(255)]
		public int Red {
			get { return mRed; }
			set { mRed = value; }
		}

		#endregion

		#region ** Green

		private int mGreen;
		[DefaultValue(255)]
		public int Green {
			get { return mGreen; }
			set { mGreen = value; }
		}

		#endregion

		#region ** Blue

		private int mBlue;
		[DefaultValue(255)]
		public int Blue {
			get { return mBlue; }
			set { mBlue = value; }
		}

		#endregion

		#region ** IsContrast

		private bool mIsContrast;
		[DefaultValue(false)]
		public bool IsContrast {
			get { return mIsContrast; }
			set { mIsContrast = value; }
		}

		#endregion

		#region ** Contrast

		private double mContrast;
		[DefaultValue(0.0)]
		public double Contrast {
			get { return mContrast; }
			set { mContrast = value; }
		}

		#endregion

		#region ** IsBrightness

		private bool mIsBrightness;
		[DefaultValue(false)]
		public bool IsBrightness {
			get { return mIsBrightness; }
			set { mIsBrightness = value; }
		}

		#endregion

		#region ** Brightness

		private double mBrightness;
		[DefaultValue(0.0)]
		public double Brightness {
			get { return mBrightness; }
			set { mBrightness = value; }
		}

		#endregion

		#region ** Hue

		private double mHue;
		[DefaultValue(0.0)]
		public double Hue {
			get { return mHue; }
			set { mHue = value; }
		}

		#endregion

		#region ** Saturation

		private double mSaturation;
		[DefaultValue(0.0)]
		public double Saturation {
			get { return mSaturation; }
			set { mSaturation = value; }
		}

		#endregion

		#region ** Luminance

		private double mLuminance;
		[DefaultValue(0.0)]
		public double Luminance {
			get { return mLuminance; }
			set { mLuminance = value; }
		}

		#endregion

		#region ** ShadowDirection

		/// <summary>
		/// Angle in degrees, passed unchanged to DropShadowEffect.Direction.
		/// </summary>
		private double mShadowDirection = 315;
		[DefaultValue(315.0)]
		public double ShadowDirection {
			get { return mShadowDirection; }
			set { mShadowDirection = value; }
		}

		#endregion

		#region ** ShadowColor

		private Color mShadowColor = Colors.Black;
		[DefaultValue(typeof(Color), "Black")]
		public Color ShadowColor {
			get { return mShadowColor; }
			set { mShadowColor = value; }
		}

		#endregion

		#region ** ShadowOpacity

		/// <summary>
		/// A percentage from 0 to 100, divided by 100 when the shadow is built, so 100 gives full
		/// opacity 1.0.
		/// </summary>
		private double mShadowOpacity = 100;
		[DefaultValue(100.0)]
		public double ShadowOpacity {
			get { return mShadowOpacity; }
			set { mShadowOpacity = value; }
		}

		#endregion

		#region ** DarkColor

		private Color mDarkColor = Colors.Black;
		[DefaultValue(typeof(Color), "Black")]
		public Color DarkColor {
			get { return mDarkColor; }
			set { mDarkColor = value; }
		}

		#endregion

		#region ** LightColor

		private Color mLightColor = Colors.White;
		[DefaultValue(typeof(Color), "White")]
		public Color LightColor {
			get { return mLightColor; }
			set { mLightColor = value; }
		}

		#endregion

		#region ** BitonalThreshold

		/// <summary>
		/// Compared with the sum of R, G and B, which ranges from 0 to 765, not with a single
		/// channel.
		/// </summary>
		private double mBitonalThreshold = 125;
		[DefaultValue(125.0)]
		public double BitonalThreshold {
			get { return mBitonalThreshold; }
			set { mBitonalThreshold = value; }
		}

		#endregion

		/// <summary>
		/// Unlike Get, this lookup never creates an entry and returns null when no item matches
		/// CurrentTarget and the group.
		/// </summary>
		public ColorActionItem this[ColorActionGroup actionGroup] {
			get { return mActionItems.FirstOrDefault(i => i.Target == ColorActionItem.CurrentTarget && i.ActionGroup == actionGroup); }
		}

		public static bool Any {
			// True when at least one enabled item belongs to CurrentTarget.
			get { return mActionItems.Any(i => i.Target == CurrentTarget && i.IsEnabled); }
		}

		#region ** DoActions

		/// <summary>
		/// Items run in list order, and each one receives the brush returned by the one before it,
		/// so the effects stack up.
		/// </summary>
		public static Brush DoActions(Brush brush, ColorActionTarget target) {
			foreach (ColorActionItem item in mActionItems.Where(i => CheckTarget(i.Target, target) && i.IsEnabled)) {
				brush = item.DoActions(brush);
			}
			return brush;
		}

		public static void DoActions(FrameworkElement element, ColorActionTarget target) {
			foreach (ColorActionItem item in mActionItems.Where(i => CheckTarget(i.Target, target) && i.IsEnabled))
				item.DoActions(element);
		}

		/// <summary>
		/// When CurrentTarget is All, only items whose own target is All apply, whatever target the
		/// caller passes; otherwise the item's target must equal the passed one.
		/// </summary>
		private static bool CheckTarget(ColorActionTarget itemTarget, ColorActionTarget target) {
			return CurrentTarget == ColorActionTarget.All
					   ? itemTarget == ColorActionTarget.All
					   : itemTarget == target;
		}

		#endregion

		#region ** Get

		public static ColorActionItem Get(ColorActionGroup group) {
			return GetItem(group);
		}

		/// <summary>
		/// Swaps CurrentTarget just for the lookup and then restores it, so a caller can reach
		/// another target's item without changing the shared state.
		/// </summary>
		public static ColorActionItem Get(ColorActionTarget target, ColorActionGroup group) {
			ColorActionTarget oldTarget = CurrentTarget;
			CurrentTarget = target;
			ColorActionItem result = GetItem(group);
			CurrentTarget = oldTarget;
			return result;
		}

		#endregion

		#region ** Enable

		public static void Enable(ColorActionGroup group, bool isEnabled) {
			ColorActionItem item = GetItem(group);
			item.Enable(isEnabled);
		}

		public void Enable(bool isEnabled) {
			IsEnabled = isEnabled;
			// A null property name tells WPF bindings that every property on the sender may have
			// changed.
			Items.OnPropertyChanged(null);
		}

		#endregion

		#region ** Detach

		/// <summary>
		/// Takes all colour actions out, so that Get makes new ones, until Attach puts them back.
		/// </summary>
		internal static List<ColorActionItem> Detach() {
			List<ColorActionItem> items = mActionItems.ToList();
			mActionItems.Clear();
			return items;
		}

		/// <summary>
		/// Replaces the whole list with the given items, so any items created by Get while detached
		/// are dropped.
		/// </summary>
		internal static void Attach(List<ColorActionItem> items) {
			mActionItems.Clear();
			mActionItems.AddRange(items);
		}

		#endregion

		#region ** GetItem

		private static ColorActionItem GetItem(ColorActionGroup actionGroup) {
			// Searches for an item matching both CurrentTarget and the group; when none exists, a
			// new disabled item with default settings is added and returned.
			ColorActionItem result = mActionItems.FirstOrDefault(i => i.Target == CurrentTarget && i.ActionGroup == actionGroup);
			if (result == null) {
				mActionItems.Add(result = new ColorActionItem() {
					ActionGroup = actionGroup,
					Target = CurrentTarget
				});
			}
			return result;
		}
		#endregion

		private Brush DoActions(Brush brush) {
			// Brush types other than solid and gradient are returned unchanged.
			if (brush is SolidColorBrush)
				return DoActions(brush as SolidColorBrush);
			if (brush is GradientBrush)
				return DoActions(brush as GradientBrush);
			return brush;
		}

		private void DoActions(FrameworkElement element) {
			// Only the IsShadow group affects elements; any other group leaves the element as it
			// is, and a shadow replaces any Effect already set.
			switch (ActionGroup) {
				case ColorActionGroup.IsShadow:
					element.Effect = new DropShadowEffect() {
						Direction = ShadowDirection,
						Color = ShadowColor,
						Opacity = ShadowOpacity / 100.0
					};
					break;
			}
		}

		private SolidColorBrush DoActions(SolidColorBrush brush) {
			return new SolidColorBrush(DoActions(brush.Color));
		}

		private GradientBrush DoActions(GradientBrush brush) {
			// A copy is changed, as for a SolidColorBrush: the given brush may be shared or frozen.
			brush = brush.Clone();
			int count = brush.GradientStops.Count;
			for (int i = 0; i < count; i++) {
				GradientStop item = brush.GradientStops[i];
				item.Color = DoActions(item.Color);
			}
			return brush;
		}

		/// <summary>
		/// Works on ints so that results outside 0–255 can be clamped at the end; alpha is kept
		/// from the input except for IsColoringSetColor.
		/// </summary>
		private Color DoActions(Color color) {
			Color result = color;
			int r = color.R;
			int g = color.G;
			int b = color.B;

			switch (this.ActionGroup) {
				case ColorActionGroup.IsColoring:
					switch (Action) {
						// Subtracting 255 from the other two channels drives them to zero or
						// below, and the clamp makes that zero, so (200,100,50) becomes (200,0,0).
						case ColorAction.IsColoringRed:
							r = color.R;
							g = color.G - 255;
							b = color.B - 255;
							break;
						case ColorAction.IsColoringGreen:
							r = color.R - 255;
							g = color.G;
							b = color.B - 255;
							break;
						case ColorAction.IsColoringBlue:
							r = color.R - 255;
							g = color.G - 255;
							b = color.B;
							break;
						case ColorAction.IsColoringBisque:
							// Weighted sums whose weights total more than 1 can exceed 255; for
							// example, gray (100,100,100) gives r 135.1→135, g 120.3→120, b
							// 93.7→94, before the clamp.
							r = (int)Math.Round(color.R * 0.393 + color.G * 0.769 + color.B * 0.189);
							g = (int)Math.Round(color.R * 0.349 + color.G * 0.686 + color.B * 0.168);
							b = (int)Math.Round(color.R * 0.272 + color.G * 0.534 + color.B * 0.131);
							break;
						case ColorAction.IsColoringGray:
							// Weighted luminance copied into all three channels; pure red
							// (255,0,0) gives 76.245, rounded to 76.
							int gray = (int)Math.Round(0.299 * color.R + 0.587 * color.G + 0.114 * color.B);
							r = gray;
							g = gray;
							b = gray;
							break;
						case ColorAction.IsColoringSetColor: {
								// Returns at once with the custom colour's own alpha and skips the
								// clamp below.
								return System.Windows.Media.Color.FromArgb(CustomColor.A, CustomColor.R, CustomColor.G, CustomColor.B);
							}
						case ColorAction.IsColoringCustomColor: {
								// Adds the custom colour scaled by how far each channel is from
								// 255; R 100 with custom R 200 gives (1−0.392)×200 = 121.57, cast
								// to 121, so the result is 221.
								var mixedColor = System.Drawing.Color.FromArgb(
									color.R + (byte)((1 - (color.R / 255.0)) * CustomColor.R),
									color.G + (byte)((1 - (color.G / 255.0)) * CustomColor.G),
									color.B + (byte)((1 - (color.B / 255.0)) * CustomColor.B));

								r = mixedColor.R;
								g = mixedColor.G;
								b = mixedColor.B;
							}
							break;
					}
					break;
				case ColorActionGroup.IsColorChange:
					switch (Action) {
						case ColorAction.IsColorChangeBlue2Red:
							r = color.B;
							g = color.G;
							b = color.R;
							break;
						case ColorAction.IsColorChangeBlue2Green:
							r = color.R;
							g = color.B;
							b = color.G;
							break;
						case ColorAction.IsColorChangeRed2Green:
							r = color.G;
							g = color.R;
							b = color.B;
							break;
					}
					break;
				case ColorActionGroup.IsColorOption:
					switch (Action) {
						case ColorAction.IsColorOptionInvert:
							r = 255 - color.R;
							g = 255 - color.G;
							b = 255 - color.B;
							break;
						// Rotates the channels, so (R,G,B) becomes (G,B,R); ShiftRight below gives
						// (B,R,G).
						case ColorAction.IsColorOptionShiftLeft:
							r = color.G;
							g = color.B;
							b = color.R;
							break;
						case ColorAction.IsColorOptionShiftRight:
							r = color.B;
							g = color.R;
							b = color.G;
							break;
						case ColorAction.IsColorOptionHalftone:
							// Integer division rounds down, so 255 becomes 127.
							r = color.R / 2;
							g = color.G / 2;
							b = color.B / 2;
							break;
					}
					break;
				case ColorActionGroup.IsColorShift:
					// Scales each channel by the slider value over 255; Red 128 applied to R 200
					// gives 100.39, truncated to 100.
					r = (int)(((double)Red / 255) * color.R);
					g = (int)(((double)Green / 255) * color.G);
					b = (int)(((double)Blue / 255) * color.B);
					break;
				case ColorActionGroup.IsContrastBrightness:
					// Contrast is applied first, and brightness is then applied to that result;
					// both paths return early because the helper already clamps.
					if (IsContrast) {
						result = DoActions(ColorAction.IsContrast, color);
						if (IsBrightness)
							result = DoActions(ColorAction.IsBrightness, result);
						return result;
					}
					else if (IsBrightness) {
						return DoActions(ColorAction.IsBrightness, color);
					}
					break;
				case ColorActionGroup.IsHSL: {
						// Saturation and Luminance arrive as percentages and are divided by 100
						// here; HSLChange scales them to 0–255.
						Color temp = HSLChange(color, this.Hue, this.Saturation / 100.0, this.Luminance / 100.0);
						r = temp.R;
						g = temp.G;
						b = temp.B;
					}
					break;
				case ColorActionGroup.IsBitonal:
					// For example, (40,40,40) sums to 120, which is at or below the default
					// threshold of 125, so it takes DarkColor.
					if (color.R + color.G + color.B <= BitonalThreshold) {
						r = DarkColor.R;
						g = DarkColor.G;
						b = DarkColor.B;
					}
					else {
						r = LightColor.R;
						g = LightColor.G;
						b = LightColor.B;
					}
					break;
				default:
					// Groups not handled above return the colour unchanged.
					return result;
			}

			r = Math.Max(r, 0);
			r = Math.Min(255, r);
			g = Math.Max(g, 0);
			g = Math.Min(255, g);
			b = Math.Max(b, 0);
			b = Math.Min(255, b);

			result = System.Windows.Media.Color.FromArgb(color.A, (byte)r, (byte)g, (byte)b);
			return result;
		}

		private Color DoActions(ColorAction action, Color color) {
			int r = color.R;
			int g = color.G;
			int b = color.B;

			switch (action) {
				case ColorAction.IsContrast:
					// The factor is squared; Contrast 20 gives 1.2² = 1.44, so R 200 becomes
					// ((0.784−0.5)×1.44+0.5)×255 ≈ 231.9, truncated to 231.
					double contrast = Math.Pow((100.0 + Contrast) / 100.0, 2);
					r = (int)(((color.R / 255.0 - 0.5) * contrast + 0.5) * 255);
					g = (int)(((color.G / 255.0 - 0.5) * contrast + 0.5) * 255);
					b = (int)(((color.B / 255.0 - 0.5) * contrast + 0.5) * 255);
					break;
				case ColorAction.IsBrightness:
					// Brightness is truncated to an int and each channel has a floor of 1;
					// Brightness −50 on R 30 gives −20, which becomes 1.
					r = Math.Max(color.R + (int)Brightness, 1);
					g = Math.Max(color.G + (int)Brightness, 1);
					b = Math.Max(color.B + (int)Brightness, 1);
					break;
			}
			r = Math.Max(r, 0);
			r = Math.Min(255, r);
			g = Math.Max(g, 0);
			g = Math.Min(255, g);
			b = Math.Max(b, 0);
			b = Math.Min(255, b);

			return System.Windows.Media.Color.FromArgb(color.A, (byte)r, (byte)g, (byte)b);
		}

		private Color HSLChange(Color color, double hueModifier, double saturationModifier, double luminosityModifier) {
			HSLColor hslColor = new HSLColor(color.R, color.G, color.B);

			double hue = hslColor.Hue;
			double saturation = hslColor.Saturation;
			double luminosity = hslColor.Luminosity;

			// Folds the hue shift into 0–360; −30 becomes 330, −400 becomes (−400+720)%360 = 320,
			// and 400 becomes 40.
			hueModifier = hueModifier < 0 ? (hueModifier + ((int)(Math.Abs(hueModifier) / 360.0) + 1) * 360) % 360.0 : hueModifier % 360.0;
			saturationModifier *= 255.0;
			luminosityModifier *= 255.0;

			hue += hueModifier;

			// One subtraction is enough, since both the shift and the stored hue are below 360
			// here.
			if (hue >= 360)
				hue -= 360;

			saturation += saturationModifier;
			if (saturation < 0)
				saturation = 0.0;
			if (saturation > 255)
				saturation = 255;

			luminosity += luminosityModifier;
			if (luminosity < 0)
				luminosity = 0.0;
			if (luminosity > 255)
				luminosity = 255;

			hslColor.Hue = hue;
			hslColor.Saturation = saturation;
			hslColor.Luminosity = luminosity;
			// Converts the HSLColor to System.Drawing.Color, and its channels are then copied into
			// a WPF colour.
			System.Drawing.Color clr = hslColor;
			return System.Windows.Media.Color.FromArgb(clr.A, clr.R, clr.G, clr.B);
		}
		#region ** IEnumerable<ColorActionItem> Members

		public IEnumerator<ColorActionItem> GetEnumerator() {
			// Enumerates the shared static list, so calling Get for a new group during enumeration
			// changes the list and makes the enumerator throw.
			return mActionItems.GetEnumerator();
		}

		#endregion

		#region ** IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		#endregion

		public static void DisableAll() {
			foreach (ColorActionItem item in mActionItems.Where(i => i.IsEnabled))
				item.IsEnabled = false;
			// Clears each enabled flag directly rather than through Enable, then raises a single
			// notification.
			Items.OnPropertyChanged("EnabledObjectsCount");
		}

		public static void ResetAll() {
			foreach (ColorActionItem item in mActionItems) {
				// Resets every property that has a DefaultValue attribute, including IsEnabled, so
				// each item ends up disabled with Red, Green and Blue set to 255 and the shadow
				// and bitonal values back at their defaults.
				System.ComponentModel.PropertyDescriptorCollection props = System.ComponentModel.TypeDescriptor.GetProperties(item);
				foreach (System.ComponentModel.PropertyDescriptor prop in props) {
					DefaultValueAttribute defaultValueAttribute = prop.Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
					if (defaultValueAttribute != null) {
						object defaultValue = defaultValueAttribute.Value;
						prop.SetValue(item, defaultValue);
					}
				}
			}
			Items.OnPropertyChanged("EnabledObjectsCount");
		}
	}
}
