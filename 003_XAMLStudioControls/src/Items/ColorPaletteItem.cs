/*
 * Supplies the color palette choices as value and display-name pairs, built once on first access
 * and then reused. The Default property and the SupportedPaletteItems list share one cached
 * default instance. Reading the list also creates that default if it does not exist yet.
 */
using System.Collections.Generic;
using XAMLStudioControls.Enums;
using XAMLStudioControls.Properties;

namespace XAMLStudioControls.Items {
    public class ColorPaletteItem {
        #region Variables

        /// <summary>
        /// Cached default entry, created on the first read of Default.
        /// </summary>
        private static ColorPaletteItem mDefault = null;

        /// <summary>
        /// Cached list of palette choices, null until SupportedPaletteItems is first read.
        /// </summary>
        private static List<ColorPaletteItem> mSupportedPaletteItems = null;

        private ColorPalette mColorPalette;
        private string mName;

        #endregion // Variables

        #region Constructors

        public ColorPaletteItem(ColorPalette colorPalette, string name) {
            this.ColorPalette = colorPalette;
            this.Name = name;
        }

        #endregion // Constructors

        #region Properties

        public static List<ColorPaletteItem> SupportedPaletteItems {
            get {
                if (mSupportedPaletteItems == null) {
                    // The list holds the same object that Default returns, so a reference
                    // comparison against Default finds it. Names are read from resources once,
                    // when the list is built, and the same list is returned on every later read.
                    mSupportedPaletteItems = new List<ColorPaletteItem>(new ColorPaletteItem[] {
                            Default,
                            new ColorPaletteItem(ColorPalette.Adaptive, Resources.SettingsColorPaletteAdaptive),
                            new ColorPaletteItem(ColorPalette.Web, Resources.SettingsColorPaletteWeb),
                            new ColorPaletteItem(ColorPalette.Windows, Resources.SettingsColorPaletteWindows)
                        }
                    );
                }
                return mSupportedPaletteItems;
            }
        }

        /// <summary>
        /// Repeated reads return one instance rather than a new entry each time.
        /// </summary>
        public static ColorPaletteItem Default {
            get {
                if (mDefault == null) {
                    mDefault = new ColorPaletteItem(ColorPalette.Default, Resources.SettingsColorPaletteDefault);
                }
                return mDefault;
            }
        }

        /// <summary>
        /// The setter lets a cached shared entry be changed, and every holder of that entry sees
        /// the change.
        /// </summary>
        public ColorPalette ColorPalette { get { return this.mColorPalette; } set { this.mColorPalette = value; } }
        public string Name { get { return this.mName; } set { this.mName = value; } }

        #endregion // Properties
    }
}
