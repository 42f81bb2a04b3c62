using System.Drawing;
using System.Drawing.Imaging;

namespace Lorvinor.BitmapHelper.Support
{
    /// <summary>
    /// Creates the destination palette of an indexed bitmap from the colours of a source bitmap.
    /// </summary>
    public interface IPaletteQuantizer
    {
        /// <summary>
        /// Creates a palette of at most colorCount colours for an indexed bitmap of bitsPerPixel.
        /// </summary>
        ColorPalette CreatePalette(Bitmap source, int colorCount, int bitsPerPixel);
    }
}
