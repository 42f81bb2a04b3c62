using System.Drawing;

namespace Lorvinor.BitmapHelper
{
    /// <summary>
    /// Spreads the error between a source pixel and its chosen palette colour over the
    /// neighbouring source pixels.
    /// </summary>
    public unsafe interface IDithering
    {
        void Disperse(byte* pixelSource, int x, int y, byte bpp, int stride, int width, int height, Color colorEntry);
    }
}
