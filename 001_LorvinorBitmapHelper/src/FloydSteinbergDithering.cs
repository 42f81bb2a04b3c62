/*
 * Spreads the quantization error of one pixel onto its not yet visited neighbours in the source
 * bitmap, using the Floyd-Steinberg weights of 7, 3, 5 and 1 sixteenths.
 * EuclideanQuantizer.Convert calls Disperse once per pixel in row order, left to right and top to
 * bottom, passing the source row pointer and the palette colour it just chose. Convert's GetColor
 * then reads the adjusted neighbours when their turn comes. The source is therefore locked for
 * writing and changed in place. Depths of 16, 24 and 32 bits are handled, and any other depth
 * leaves the source untouched.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Lorvinor.BitmapHelper
{
    /// <summary>
    /// Floyd-Steinberg dithering
    /// </summary>
    public unsafe class FloydSteinbergDithering : IDithering
    {
        /// <summary>
        /// Scale factor applied to the expanded five bit color channels.
        /// </summary>
        const float ChannelScale = 1.0240964f;
        /// <summary>
        /// Do a floyd steinberg dithering on the pixel.
        /// </summary>
        /// <param name="pixelSource">The source pixel data pointer.</param>
        /// <param name="x">Current pixel position.</param>
        /// <param name="y">Current line position.</param>
        /// <param name="bpp">Current bits per pixel of the source pixel data.</param>
        /// <param name="stride">Source bitmap stride.</param>
        /// <param name="width">Source bitmap pixel width.</param>
        /// <param name="height">Source bitmap pixel height.</param>
        /// <param name="colorEntry">The current color palette entry.</param>
        public void Disperse(byte* pixelSource, int x, int y, byte bpp, int stride, int width, int height, Color colorEntry)
        {
            byte r = 0, g = 0, b = 0; uint address = 0;
            // The current pixel is read without ChannelScale, so a 16-bit channel lies in 0..248
            // here. The address output is not used.
            GetColor(pixelSource, bpp, x, ref r, ref g, ref b, ref address);

            // This is the per-channel error, source minus chosen palette colour, in the range
            // -255..255.
            var redError = r - colorEntry.R;
            var greenError = g - colorEntry.G;
            var blueError = b - colorEntry.B;
            ushort* sourceWord;
            byte* sourceB;

            // The neighbours are right (x+1, y), below left (x-1, y+1), below (x, y+1) and below
            // right (x+1, y+1). Each one is bounds checked, so the last column and the last row
            // pass no error outward.
            switch (bpp)
            {
                // For an unsupported depth no error is spread and the source stays as it was.
                default:
                    return;
                case 16:
                    {
                        // The right neighbour takes 7/16. With an error of 32 the four shares are
                        // 32*7>>4 = 14, 32*3>>4 = 6, 32*5>>4 = 10 and 32>>4 = 2, which sum to 32.
                        // The shift rounds toward negative infinity, so an error of -1 gives -1 to
                        // the right neighbour while +1 gives 0.
                        if ((x + 1) < width)
                        {
                            // x is a pixel index, so the short pointer steps two bytes per pixel
                            // to reach the word of pixel x+1.
                            sourceWord = (ushort*)((short*)pixelSource + ((x + 1)));
                            // The mask keeps bits 10 to 14, and the shift moves them to bits 3 to
                            // 7, which gives 0..248. ChannelScale then stretches the value: 248
                            // becomes 253.98, which truncates to 253.
                            r = (byte)(((*sourceWord & 31744) >> 7) * ChannelScale);
                            g = (byte)(((*sourceWord & 992) >> 2) * ChannelScale);
                            b = (byte)(((*sourceWord & 31) << 3) * ChannelScale);
                            r = AddClamped(r, redError * 7 >> 4);
                            g = AddClamped(g, greenError * 7 >> 4);
                            // The 248 mask drops the low three bits of each clamped channel before
                            // the top five bits are packed back as red in bits 10 to 14, green in
                            // 5 to 9 and blue in 0 to 4. A share too small to carry the sum to the
                            // next multiple of 8 therefore leaves the word unchanged.
                            b = AddClamped(b, blueError * 7 >> 4);
                            *sourceWord = (ushort)((r & 248) << 7 |
                                                (g & 248) << 2 |
                                                (b & 248) >> 3);
                        }

                        // The three lower neighbours get error only when a row below exists.
                        if (((y + 1) < height))
                        {
                            if (((x - 1) >= 0))
                            {
                                // stride is a byte count, so the pointer is cast to byte* before
                                // stride is added. This moves from column x-1 of this row to the
                                // same column of the next row.
                                sourceWord = (ushort*)((byte*)((short*)pixelSource + ((x - 1))) + stride);
                                r = (byte)(((*sourceWord & 31744) >> 7) * ChannelScale);
                                g = (byte)(((*sourceWord & 992) >> 2) * ChannelScale);
                                b = (byte)(((*sourceWord & 31) << 3) * ChannelScale);
                                // The below left neighbour gets 3/16 of the error.
                                r = AddClamped(r, redError * 3 >> 4);
                                g = AddClamped(g, greenError * 3 >> 4);
                                b = AddClamped(b, blueError * 3 >> 4);
                                *sourceWord = (ushort)((r & 248) << 7 |
                                                    (g & 248) << 2 |
                                                    (b & 248) >> 3);
                            }
                            // The pixel directly below gets 5/16 of the error.
                            sourceWord = (ushort*)((byte*)((short*)pixelSource + ((x))) + stride);
                            r = (byte)(((*sourceWord & 31744) >> 7) * ChannelScale);
                            g = (byte)(((*sourceWord & 992) >> 2) * ChannelScale);
                            b = (byte)(((*sourceWord & 31) << 3) * ChannelScale);
                            r = AddClamped(r, redError * 5 >> 4);
                            g = AddClamped(g, greenError * 5 >> 4);
                            b = AddClamped(b, blueError * 5 >> 4);
                            *sourceWord = (ushort)((r & 248) << 7 |
                                                (g & 248) << 2 |
                                                (b & 248) >> 3);

                            if ((x + 1) < width)
                            {
                                // The below right neighbour gets the remaining 1/16, taken as a
                                // bare shift by 4.
                                sourceWord = (ushort*)((byte*)((short*)pixelSource + ((x + 1))) + stride);
                                r = (byte)(((*sourceWord & 31744) >> 7) * ChannelScale);
                                g = (byte)(((*sourceWord & 992) >> 2) * ChannelScale);
                                b = (byte)(((*sourceWord & 31) << 3) * ChannelScale);

                                r = AddClamped(r, redError >> 4);
                                g = AddClamped(g, greenError >> 4);
                                b = AddClamped(b, blueError >> 4);
                                *sourceWord = (ushort)((r & 248) << 7 |
                                                    (g & 248) << 2 |
                                                    (b & 248) >> 3);
                            }
                        }
                        break;
                    }
                // A 24-bit pixel is three bytes in blue, green, red order, so each neighbour is
                // updated blue first, with the pointer stepping one byte per channel.
                case 24:
                    {
                        if ((x + 1) < width)
                        {
                            // The right neighbour starts 3*(x+1) bytes into the row and gets 7/16
                            // of the error.
                            sourceB = pixelSource + (3 * (x + 1));
                            *sourceB = AddClamped(*sourceB, blueError * 7 >> 4);
                            sourceB++;
                            *sourceB = AddClamped(*sourceB, greenError * 7 >> 4);
                            sourceB++;
                            *sourceB = AddClamped(*sourceB, redError * 7 >> 4);
                        }

                        if (((y + 1) < height))
                        {
                            if (((x - 1) >= 0))
                            {
                                // Below left: the pixel offset plus stride lands in the next row.
                                sourceB = ((x - 1) * 3 + pixelSource) + stride;
                                *sourceB = AddClamped(*sourceB, blueError * 3 >> 4);
                                sourceB++;
                                *sourceB = AddClamped(*sourceB, greenError * 3 >> 4);
                                sourceB++;
                                *sourceB = AddClamped(*sourceB, redError * 3 >> 4);
                            }
                            // The pixel directly below gets 5/16 of the error.
                            sourceB = (x * 3 + pixelSource) + stride;
                            *sourceB = AddClamped(*sourceB, blueError * 5 >> 4);
                            sourceB++;
                            *sourceB = AddClamped(*sourceB, greenError * 5 >> 4);
                            sourceB++;
                            *sourceB = AddClamped(*sourceB, redError * 5 >> 4);

                            if ((x + 1) < width)
                            {
                                // Below right gets the last 1/16.
                                sourceB = ((x + 1) * 3 + pixelSource) + stride;
                                *sourceB = AddClamped(*sourceB, blueError >> 4);
                                sourceB++;
                                *sourceB = AddClamped(*sourceB, greenError >> 4);
                                sourceB++;
                                *sourceB = AddClamped(*sourceB, redError >> 4);
                            }
                        }
                        break;
                    }
                // A 32-bit pixel is blue, green, red and then a fourth byte that this code never
                // writes.
                case 32:
                    {
                        if (x + 1 < width)
                        {
                            // The int pointer steps four bytes per pixel. The cast back to byte*
                            // then lets the three colour bytes be addressed one by one.
                            sourceB = (byte*)((int*)pixelSource + (x + 1));
                            *sourceB = AddClamped(*sourceB, blueError * 7 >> 4);
                            sourceB++;
                            *sourceB = AddClamped(*sourceB, greenError * 7 >> 4);
                            sourceB++;
                            *sourceB = AddClamped(*sourceB, redError * 7 >> 4);
                        }
                        if ((y + 1) < height)
                        {
                            if ((x - 1) >= 0)
                            {
                                // stride is added after the cast to byte*, so it moves by bytes
                                // into the next row.
                                sourceB = (byte*)((int*)pixelSource + ((x - 1))) + stride;
                                *sourceB = AddClamped(*sourceB, blueError * 3 >> 4);
                                sourceB++;
                                *sourceB = AddClamped(*sourceB, greenError * 3 >> 4);
                                sourceB++;
                                *sourceB = AddClamped(*sourceB, redError * 3 >> 4);
                            }
                            // The pixel directly below gets 5/16 of the error.
                            sourceB = (byte*)((int*)pixelSource + x) + stride;
                            *sourceB = AddClamped(*sourceB, blueError * 5 >> 4);
                            sourceB++;
                            *sourceB = AddClamped(*sourceB, greenError * 5 >> 4);
                            sourceB++;
                            *sourceB = AddClamped(*sourceB, redError * 5 >> 4);

                            if (x + 1 < width)
                            {
                                // The below right neighbour gets 1/16 of the error.
                                sourceB = (byte*)((int*)pixelSource + ((x + 1))) + stride;
                                *sourceB = AddClamped(*sourceB, blueError >> 4);
                                sourceB++;
                                *sourceB = AddClamped(*sourceB, greenError >> 4);
                                sourceB++;
                                *sourceB = AddClamped(*sourceB, redError >> 4);
                            }
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Adds a signed share to a channel and clamps the sum to 0..255. For example, 250 + 14
        /// gives 255, 3 + -6 gives 0 and 100 + -6 gives 94.
        /// </summary>
        private byte AddClamped(int channel, int value)
        {
            if (((channel + value) >= 0))
            {
                return ((channel + value) <= 255)
                           ? (byte)(channel + value)
                           : (byte)255;
            }
            return 0;
        }

        /// <summary>
        /// Reads the color channels of a source pixel and its raw pixel value.
        /// Unsupported pixel depths leave the values unchanged.
        /// </summary>
        /// <param name="pixelSource">The source pixel data pointer.</param>
        /// <param name="bpp">Current source bits per pixel.</param>
        /// <param name="position">The current pixel data offset/position.</param>
        /// <param name="r">The source red color value.</param>
        /// <param name="g">The source green color value.</param>
        /// <param name="b">The source blue color value.</param>
        /// <param name="address">The raw pixel value.</param>
        private void GetColor(byte* pixelSource, byte bpp, int position, ref byte r, ref byte g, ref byte b, ref uint address)
        {
            // Decodes pixels the same way as EuclideanQuantizer.GetColor, so the error is measured
            // against the same channel values the palette match used.
            switch (bpp)
            {
                case 16:
                    {
                        // Red sits in bits 10 to 14, green in 5 to 9 and blue in 0 to 4. Each is
                        // shifted to the top of a byte, so channels range 0..248 in steps of 8.
                        byte* ptr = (byte*)((short*)pixelSource + position);
                        r = (byte)((*(ushort*)ptr & 31744) >> 7);
                        g = (byte)((*(ushort*)ptr & 992) >> 2);
                        b = (byte)((*(ushort*)ptr & 31) << 3);
                        address = (uint)(*(ushort*)ptr);
                        break;
                    }
                case 24:
                    {
                        // The multiplication by 3L computes the byte offset in long arithmetic.
                        byte* ptr2 = pixelSource + position * 3L;
                        r = *(ptr2 + 2);
                        g = *(ptr2 + 1);
                        b = *ptr2;
                        // The address packs the channels as red, green, blue from high to low, so
                        // r=1, g=2, b=3 gives 66051.
                        address = (uint)(r << 16 | g << 8 | b);
                        break;
                    }
                case 32:
                    {
                        byte* ptr3 = (byte*)((int*)pixelSource + position);
                        r = *(ptr3 + 2);
                        g = *(ptr3 + 1);
                        b = *ptr3;
                        // The whole four bytes form the address, so two pixels with equal colour
                        // but different fourth bytes give different addresses.
                        address = *(uint*)ptr3;
                        break;
                    }
            }
        }
    }
}
