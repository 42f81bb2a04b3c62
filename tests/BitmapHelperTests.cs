/*
 * Checks the quantizer on small hand-built bitmaps. Stripes writes raw locked pixel bytes and Row
 * reads them back, and each test compares palette entries and packed indices with values worked
 * out from the input. The tests cover palette contents for 4- and 8-bit output, octree merging,
 * 1-bit packing, dithering against no dithering on flat grey, the share that one dispersal passes
 * down and to the left, and the refusal of a non-indexed format.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Lorvinor.BitmapHelper;
using Lorvinor.BitmapHelper.Support;
using Xunit;

namespace Tests
{
    public unsafe class BitmapHelperTests
    {
        /// <summary>
        /// These are the four stripe colours. The column pair x / 2 picks one, so x = 5 gets blue.
        /// </summary>
        static readonly Color[] Colors = { Color.FromArgb(255, 0, 0), Color.FromArgb(0, 255, 0), Color.FromArgb(0, 0, 255), Color.FromArgb(255, 255, 255) };

        /// <summary>Four columns of four colours, each two pixels wide.</summary>
        static Bitmap Stripes(PixelFormat format)
        {
            var bitmap = new Bitmap(8, 2, format);
            bitmap.SetResolution(96, 96);
            var data = bitmap.LockBits(new Rectangle(0, 0, 8, 2), ImageLockMode.WriteOnly, format);
            for (var y = 0; y < 2; y++)
                for (var x = 0; x < 8; x++)
                {
                    var c = Colors[x / 2];
                    // Each row starts at Scan0 plus y times Stride, because the stride may include
                    // padding. Each pixel takes bits per pixel divided by 8 bytes and is written
                    // blue, green, red, so a 32-bit pixel's fourth byte is left as it is.
                    var pixel = (byte*)data.Scan0 + y * data.Stride;
                    pixel += x * Image.GetPixelFormatSize(format) / 8;
                    pixel[0] = c.B; pixel[1] = c.G; pixel[2] = c.R;
                }
            bitmap.UnlockBits(data);
            return bitmap;
        }

        static byte[] Row(Bitmap bitmap, int y)
        {
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
            try
            {
                // A whole stride is copied, padding included, so callers can index packed pixels
                // directly.
                var row = new byte[data.Stride];
                System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                return row;
            }
            finally { bitmap.UnlockBits(data); }
        }

        [Theory]
        [InlineData(PixelFormat.Format24bppRgb, PixelFormat.Format4bppIndexed, 16)]
        [InlineData(PixelFormat.Format24bppRgb, PixelFormat.Format8bppIndexed, 256)]
        [InlineData(PixelFormat.Format32bppRgb, PixelFormat.Format8bppIndexed, 256)]
        public void ConvertFindsEachColourInTheOctreePalette(PixelFormat sourceFormat, PixelFormat format, int entries)
        {
            // Mono's GDI+ locks no 16-bit bitmap, so 16-bit sources can't be tested here.
            var expected = Colors.Select(c => c.ToArgb()).ToArray();
            using (var source = Stripes(sourceFormat))
            using (var result = new EuclideanQuantizer().Convert(source, format))
            {
                Assert.Equal(format, result.PixelFormat);
                var palette = result.Palette.Entries.Select(c => c.ToArgb()).ToArray();
                // A 4-bit palette holds 16 entries and an 8-bit one holds 256, whatever number of
                // colours the image has.
                Assert.Equal(entries, palette.Length);
                // Only the image's own colours, the leftover entries included.
                Assert.Equal(expected.OrderBy(c => c), palette.Distinct().OrderBy(c => c));
                var row = Row(result, 1);
                for (var x = 0; x < 8; x++)
                {
                    // 8-bit rows hold one index per byte. 4-bit rows pack two per byte with the
                    // even pixel in the high nibble, so x = 3 reads row[1] & 15.
                    var index = format == PixelFormat.Format8bppIndexed ? row[x] : (x & 1) == 0 ? row[x / 2] >> 4 : row[x / 2] & 15;
                    Assert.Equal(expected[x / 2], palette[index]);
                }
            }
        }

        [Fact]
        public void OctreeMergesMoreColoursThanThePaletteHoldsIntoNearOnes()
        {
            using (var source = new Bitmap(64, 1, PixelFormat.Format24bppRgb))
            {
                source.SetResolution(96, 96);
                for (var x = 0; x < 64; x++)
                    source.SetPixel(x, 0, Color.FromArgb(x * 4, 255 - x * 4, 128));
                // Sixty-four colours along a red-to-green ramp with fixed blue have to merge into
                // at most 16 entries.
                using (var result = new EuclideanQuantizer(new OctreeQuantizer(), null).Convert(source, PixelFormat.Format4bppIndexed))
                {
                    var palette = result.Palette.Entries;
                    // At least 8 distinct entries shows that the merging did not collapse the ramp
                    // into a few colours.
                    Assert.InRange(palette.Distinct().Count(), 8, 16);
                    var row = Row(result, 0);
                    var worst = Enumerable.Range(0, 64).Max(x =>
                    {
                        var c = palette[(x & 1) == 0 ? row[x / 2] >> 4 : row[x / 2] & 15];
                        // The error is the largest channel difference from the pixel's own colour;
                        // for example, x = 10 expects (40, 215, 128).
                        return Math.Max(Math.Max(Math.Abs(c.R - x * 4), Math.Abs(c.G - (255 - x * 4))), Math.Abs(c.B - 128));
                    });
                    Assert.InRange(worst, 0, 8);
                }
            }
        }

        [Fact]
        public void ConvertTo1BitPacksBlackAndWhiteBits()
        {
            using (var source = new Bitmap(10, 1, PixelFormat.Format32bppArgb))
            {
                source.SetResolution(96, 96);
                // Only pixels 2 and 9 of this 10-pixel row are white.
                for (var x = 0; x < 10; x++)
                    source.SetPixel(x, 0, x == 2 || x == 9 ? Color.White : Color.Black);
                using (var result = new EuclideanQuantizer().Convert(source, PixelFormat.Format1bppIndexed))
                {
                    // White is index 1, so a set bit marks a white pixel.
                    Assert.Equal(Color.White.ToArgb(), result.Palette.Entries[1].ToArgb());
                    var row = Row(result, 0);
                    // Bits are packed most significant first: x = 2 is bit 5 of byte 0 (0x20), and
                    // x = 9 is bit 6 of byte 1 (0x40).
                    Assert.Equal(0x20, row[0]);
                    Assert.Equal(0x40, row[1]);
                }
            }
        }

        [Fact]
        public void DitheringMixesBlackAndWhiteOnMidGreyWhereNoneDoesNot()
        {
            // Counts the set bits in the first two bytes of each row, which hold all 16 pixels of
            // a 1-bit row.
            Func<IDithering, int> whitePixels = dither =>
            {
                using (var source = new Bitmap(16, 16, PixelFormat.Format24bppRgb))
                {
                    source.SetResolution(96, 96);
                    using (var g = Graphics.FromImage(source)) g.Clear(Color.FromArgb(128, 128, 128));
                    using (var result = new EuclideanQuantizer(new OctreeQuantizer(), dither).Convert(source, PixelFormat.Format1bppIndexed))
                        return Enumerable.Range(0, 16).Sum(y => Row(result, y).Take(2).Sum(b => Convert.ToString(b, 2).Count(c => c == '1')));
                }
            };
            // Without dithering, every grey pixel gets index 1, so all 256 bits are set. With
            // Floyd–Steinberg, grey 128 comes out as a mix near half of 256.
            Assert.Equal(256, whitePixels(null));
            Assert.InRange(whitePixels(new FloydSteinbergDithering()), 100, 156);
        }

        [Theory]
        [InlineData(16)]
        [InlineData(24)]
        [InlineData(32)]
        public void DitheringFromColumnOneGivesColumnZeroBelowItsShare(byte bpp)
        {
            // Two by two pixels: (1, 0) is grey 160 and takes black, so (0, 1) gets 3/16 of 160,
            // 30, which a 5-5-5 word keeps as 24 (3 of 31).
            var size = bpp / 8;
            // Only pixel (1, 0) is filled. The 16-bit case writes the 5-5-5 word for grey 160 low
            // byte first, and the other formats write 160 into its three colour bytes.
            var pixels = new byte[4 * size];
            if (bpp == 16) { pixels[2] = 0x94; pixels[3] = 0x52; }
            else pixels[size] = pixels[size + 1] = pixels[size + 2] = 160;
            fixed (byte* p = pixels)
                new FloydSteinbergDithering().Disperse(p, 1, 0, bpp, 2 * size, 2, 2, Color.Black);
            // Row 1 starts at 2 * size, so its first pixel is (0, 1). It should hold 30 in each
            // 8-bit channel, or 3 in each 5-bit field.
            Assert.Equal(bpp == 16 ? new byte[] { 0x63, 0x0C } : new byte[] { 30, 30, 30 }, pixels.Skip(2 * size).Take(bpp == 16 ? 2 : 3));
        }

        [Fact]
        public void ConvertRefusesANonIndexedFormat()
        {
            using (var source = Stripes(PixelFormat.Format24bppRgb))
            {
                // Assert.Throws requires exactly Exception, not a subclass of it.
                var ex = Assert.Throws<Exception>(() => new EuclideanQuantizer().Convert(source, PixelFormat.Format24bppRgb));
                Assert.Equal("Invalid output format!", ex.Message);
            }
        }
    }
}
