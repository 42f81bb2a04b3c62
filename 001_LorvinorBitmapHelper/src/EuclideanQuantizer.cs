namespace Lorvinor.BitmapHelper
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Collections.Generic;
    using Lorvinor.BitmapHelper.Support;

    /// <summary>
    /// This class converts a bitmap to an indexed image using the euclidean color distance.
    /// </summary>
    public unsafe class EuclideanQuantizer : QuantizerBase
    {
        /// <summary>
        /// Builds the destination palette for 4- and 8-bit output. It is never null after
        /// construction.
        /// </summary>
        private IPaletteQuantizer _Quantizer;
        private IDithering _Dither;
        /// <summary>
        /// Maps a raw source pixel value to its palette index. It is recreated on every Convert
        /// call because an index is only valid for that call's palette.
        /// </summary>
        private Dictionary<uint, byte> _CachedAddresses;

        /// <summary>
        /// Defaults to an octree palette with Floyd-Steinberg error diffusion.
        /// </summary>
        public EuclideanQuantizer()
            : this(new OctreeQuantizer(),new FloydSteinbergDithering())
        {            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EuclideanQuantizer"/> class.
        /// </summary>
        /// <exception cref="Exception">Throws if no palette quantizer is given.</exception>
        /// <param name="quantizer">The palette quantizer that creates the destination palette.</param>
        /// <param name="dithering">The dither engine, or null to disable dithering.</param>
        public EuclideanQuantizer(IPaletteQuantizer quantizer,IDithering dithering)
        {
            // A palette quantizer is required. The dithering argument may be null.
            if (quantizer == null)
            {
                throw new Exception("No paletter quantizers are given.");                
            }
            _Quantizer = quantizer;
            // A null value turns dithering off, so each pixel just takes its nearest palette
            // colour.
            _Dither = dithering;
        }

        /// <summary>
        /// Convert a true color image to an indexed bitmap with euclidean color distance.
        /// </summary>
        /// <exception cref="Exception">Throws if the output format isn't a supported indexed format.</exception>
        /// <param name="source">The source true color bitmap to convert.</param>
        /// <param name="outputFormat">The destination pixel format to be used.</param>
        /// <returns>Returns the converted indexed bitmap.</returns>
        public Bitmap Convert(Bitmap source, PixelFormat outputFormat)
        {
            // PixelFormat.Indexed is a flag bit, so masking tests for any indexed format.
            // Non-indexed formats are rejected before the result bitmap is allocated.
            if ((outputFormat & PixelFormat.Indexed) != PixelFormat.Indexed)
            {
                throw new Exception("Invalid output format!");
            }
            var width = source.Width;
            var height = source.Height;
            var result = new Bitmap(width, height, outputFormat);
            result.SetResolution(source.HorizontalResolution, source.VerticalResolution);

                       
            _CachedAddresses = new Dictionary<uint, byte>();

            ColorPalette colorPalette ;
            switch (outputFormat)
            {
                case PixelFormat.Format1bppIndexed:
                    // ColorPalette has no public constructor, so a two-entry palette is taken from
                    // a throwaway 1-bit bitmap.
                    using (var temp = new Bitmap(1, 1, PixelFormat.Format1bppIndexed))
                    {
                        colorPalette = temp.Palette;
                    }
                    // Palette hands out a copy, so these edits only take effect once the palette
                    // is assigned to result below. Black is index 0 and white is index 1.
                    colorPalette.Entries[0] = Color.FromArgb(255, 0, 0, 0);
                    colorPalette.Entries[1] = Color.FromArgb(255, 255, 255, 255);
                    break;
                case PixelFormat.Format4bppIndexed:
                    // 16 entries fill every 4-bit index (2^4). The 8-bit case below uses 256
                    // (2^8).
                    colorPalette = _Quantizer.CreatePalette(source, 16,4);
                    break;
                case PixelFormat.Format8bppIndexed:
                    colorPalette = _Quantizer.CreatePalette(source, 256,8);
                    break;
                default:
                    throw new Exception("Destination pixel format not supported.");
            }
            
            var srcRect = new Rectangle(0, 0, source.Width, source.Height); 
            var srcLockMode = _Dither != null ? ImageLockMode.ReadWrite : ImageLockMode.ReadOnly;
            // The source is locked ReadWrite when dithering writes diffused error back into it.
            // With dithering on, the source bitmap's pixels are altered after UnlockBits.
            // A 5-6-5 source is locked as 5-5-5, the one 16-bit layout that GetColor and the
            // dithering read and write.
            var srcLockFormat = source.PixelFormat == PixelFormat.Format16bppRgb565 ? PixelFormat.Format16bppRgb555 : source.PixelFormat;
            var srcBitmapData = source.LockBits(srcRect, srcLockMode, srcLockFormat);
            var destBitmapData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, result.PixelFormat);
            try
            {
                var srcScan = (UInt32*)srcBitmapData.Scan0.ToPointer();
                var destScan = (byte*)destBitmapData.Scan0.ToPointer();

            var sourceBppSize = (Byte)Image.GetPixelFormatSize(source.PixelFormat);
            var srcColor = new byte[3];
            var address = 0U;
            // add palettes
            result.Palette = colorPalette;

            for (var y = 0; y < height; y++)
            {
                // Rows are addressed through Stride because each row is padded. dest restarts on
                // every row, so bit and nibble packing always begins at a row's first byte.
                var src = (byte*)srcScan + (y * srcBitmapData.Stride);
                var dest = destScan + (y * destBitmapData.Stride);

                for (var x = 0; x < width; x++)
                {
                    // The pixel is read after earlier pixels have diffused error into it, so the
                    // cache key is the adjusted value.
                    GetColor(src, sourceBppSize, x, ref srcColor[0], ref srcColor[1], ref srcColor[2], ref address);

                    byte paletteIndex=0;
                    // Repeated pixel values skip the linear palette scan. For 32-bit sources the
                    // key includes the fourth byte, so the same colour with different fourth bytes
                    // gets separate entries.
                    if (!_CachedAddresses.TryGetValue(address, out paletteIndex))
                    {
                        paletteIndex = (byte)GetNearestColor(srcColor[0], srcColor[1], srcColor[2], colorPalette.Entries);         
                        _CachedAddresses.Add(address, paletteIndex);
                    }


                    switch (outputFormat)
                    {
                        case PixelFormat.Format1bppIndexed:
                            {
                                // Pixels are packed most significant bit first, e.g. x = 10 gives
                                // x & 7 = 2 and mask 0x20. dest moves on after every eighth pixel.
                                var mask = (byte)(128 >> (x & 7));
                                if (paletteIndex == 1)
                                {
                                    *dest = (byte)(*dest | mask);
                                }
                                else
                                {
                                    *dest = (byte)(*dest & ((byte)(mask ^ 255)));
                                }
                                dest += ((x & 7) == 7) ? 1 : 0;
                                break;
                            }
                        // Even x goes into the high nibble and odd x into the low one. x = 0 gives
                        // ((0 - 1) & 1) << 2 = 4, and x = 1 gives 0. The nibble is ORed into the
                        // existing byte, and dest advances after each odd x.
                        case PixelFormat.Format4bppIndexed:
                            {
                                *dest = (byte)(*dest | (paletteIndex << (((x-1) & 1)<<2)));
                                dest += (x & 1);
                                break;
                            }

                        case PixelFormat.Format8bppIndexed:
                            {
                                *dest = paletteIndex;
                                dest++;
                                break;
                            }
                    }


                    // This runs after the index is chosen and before the next pixel is read. That
                    // way the right-hand neighbour already holds its share of this pixel's error
                    // when it is looked up.
                    if (_Dither != null)
                    {
                        _Dither.Disperse(src, x,y, sourceBppSize, srcBitmapData.Stride, width, height, colorPalette.Entries[paletteIndex]);
                    }
                }
            }
            }
            finally
            {
                if (source != null)
                {
                    source.UnlockBits(srcBitmapData);
                }
                if (result != null)
                {
                    result.UnlockBits(destBitmapData);
                }
            }
            return result;
        }
        
        /// <summary>
        /// Gets the nearest color of the palette.
        /// </summary>
        /// <param name="r">The source color red channel value.</param>
        /// <param name="g">The source color green channel value.</param>
        /// <param name="b">The source color blue channel value.</param>
        /// <param name="paletteEntries">The color target palette.</param>
        /// <returns>Returns the sequential color index in the palette.</returns>
        int GetNearestColor(byte r, byte g, byte b, Color[] paletteEntries)
        {
            // This starts above the largest possible squared distance, 3 * 255 * 255 = 195075, so
            // the first entry always replaces it. Strict < keeps the lower index on ties. An empty
            // palette returns 0.
            int smallestDistance = 195076;
            var paletteIndex = 0;
            for (var i = 0; i < paletteEntries.Length; i++)
            {
                var dr = r - paletteEntries[i].R;
                var dg = g - paletteEntries[i].G;
                var db = b - paletteEntries[i].B;

                // No square root is needed because squared distances order candidates the same
                // way.
                var distance = (dr * dr) + (dg * dg) + (db * db);
                if (distance < smallestDistance)
                {
                    smallestDistance = distance;
                    paletteIndex = i;
                }
            }
            return paletteIndex;
        }

        /// <summary>
        /// Reads the color channels of a source pixel and a cache address for it.
        /// Unsupported pixel depths leave the values unchanged.
        /// </summary>
        /// <param name="pixelSource">The source pixel data pointer.</param>
        /// <param name="bpp">Current source bits per pixel.</param>
        /// <param name="position">The current pixel data offset/position.</param>
        /// <param name="r">The source red color value.</param>
        /// <param name="g">The source green color value.</param>
        /// <param name="b">The source blue color value.</param>
        /// <param name="address">The raw pixel value used as cache key.</param>
        void GetColor(byte* pixelSource, byte bpp, int position, ref byte r, ref byte g, ref byte b, ref uint address)
        {
            switch (bpp)
            {
                case 16:
                    {
                        var positionByte = ((ushort*)pixelSource + position);

                        // The masks read a 5-5-5 word and leave each channel in the top five bits
                        // of a byte. For example, 0x7C00 >> 7 = 248, so channels run 0..248 in
                        // steps of 8.
                        r = (byte)((*positionByte & 31744) >> 7);
                        g = (byte)((*positionByte & 992) >> 2);
                        b = (byte)((*positionByte & 31) << 3);
                        // The whole 16-bit word is the key, top bit included.
                        address = *positionByte;
                        break;
                    }

                case 24:
                    {
                        // 24-bit pixels are stored as blue, green, red.
                        var positionByte = pixelSource + (position * 3);
                        r = *(positionByte + 2);
                        g = *(positionByte + 1);
                        b = *positionByte;
                        // Packing the three channels gives one key per colour.
                        address = (uint)r << 16 | (uint)g << 8 | b;
                        break;
                    }

                case 32:
                    {
                        var positionByte = (byte*)((int*)pixelSource + position);
                        r = *(positionByte + 2);
                        g = *(positionByte + 1);
                        b = *positionByte;
                        // The key is the full 32-bit value, fourth byte included.
                        address = *((uint*)positionByte);
                        break;
                    }
            }
        }
    }
}
