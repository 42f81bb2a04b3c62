/*
 * A command-line example that loads the image named by the first argument, converts it with a
 * default EuclideanQuantizer to the indexed format chosen by the second, and saves it as a PNG
 * under the third name. It returns 1 on a wrong argument count and 0 after saving.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Lorvinor.BitmapHelper;

namespace BitmapHelperExample
{
    /// <summary>
    /// Converts the image file named on the command line to a 1-, 4- or 8-bit indexed PNG.
    /// Usage: BitmapHelperExample.exe input.png 1|4|8 output.png
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: BitmapHelperExample.exe <input image> <1|4|8> <output.png>");
                return 1;
            }
            // Any second argument other than "1" or "4" selects 8 bits.
            var format = args[1] == "1" ? PixelFormat.Format1bppIndexed
                : args[1] == "4" ? PixelFormat.Format4bppIndexed : PixelFormat.Format8bppIndexed;
            using (var source = new Bitmap(args[0]))
            using (var result = new EuclideanQuantizer().Convert(source, format))
            {
                result.Save(args[2], ImageFormat.Png);
                Console.WriteLine("Saved {0} ({1}, {2} palette entries)", args[2], result.PixelFormat, result.Palette.Entries.Length);
            }
            return 0;
        }
    }
}
