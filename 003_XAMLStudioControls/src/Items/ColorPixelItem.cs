/*
 * Wraps the indexed WPF pixel formats as selectable items and works out how many colors each one
 * can address. The supported list and Default are built lazily and share the single Indexed8
 * instance.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace XAMLStudioControls.Items {
    public class ColorPixelItem {
        #region Variables

        private static List<ColorPixelItem> mSupportPixelFormats = null;
        private static ColorPixelItem mDefault = null;

        /// <summary>
        /// The constructor always overwrites this initial value.
        /// </summary>
        private PixelFormat mPixelFormat = PixelFormats.Indexed8;

        #endregion // Variables

        #region Constructors

        public ColorPixelItem(PixelFormat pixelFormat) {
            this.PixelFormat = pixelFormat;
        }

        #endregion // Constructors

        #region Properties

        public static List<ColorPixelItem> SupportPixelFormats {
            get {
                if (mSupportPixelFormats == null) {
                    // Entries are ordered by rising bit depth, from 1 to 4 to 8 bits per pixel,
                    // and the last entry is the same object Default returns.
                    mSupportPixelFormats = new List<ColorPixelItem>(new ColorPixelItem[] {
                        new ColorPixelItem(PixelFormats.Indexed1),
                        new ColorPixelItem(PixelFormats.Indexed4),
                        Default,
                    });
                }
                return mSupportPixelFormats;
            }
        }

        public static ColorPixelItem Default {
            get {
                if (mDefault == null) {
                    mDefault = new ColorPixelItem(PixelFormats.Indexed8);
                }
                return mDefault;
            }
        }

        public PixelFormat PixelFormat { get { return this.mPixelFormat; } set { this.mPixelFormat = value; } }
        /// <summary>
        /// Computes 2 raised to the format's bits per pixel and truncates the double result to int.
        /// For example, Indexed1 gives 2, Indexed4 gives 16 and Indexed8 gives 256.
        /// </summary>
        public int ColorCount{get{
                return (int)System.Math.Pow(2, this.PixelFormat.BitsPerPixel);
            }
        }

        #endregion // Properties
    }
}
