namespace Lorvinor.BitmapHelper.Support
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;

    /// <summary>
    /// Reduces the colours of a bitmap with an octree: each colour walks down one level per bit
    /// of its channels, and while there are more leaves than colours wanted, the deepest node
    /// merges its children into one leaf with their average colour.
    /// </summary>
    public unsafe class OctreeQuantizer : IPaletteQuantizer
    {
        private class Node
        {
            public Node[] Children = new Node[8];
            public long Red, Green, Blue, Count;
            public bool IsLeaf;
        }

        private Node _Root;
        private List<Node>[] _Reducible;
        private int _LeafCount;

        /// <summary>
        /// Creates a palette of at most colorCount colours. Entries left over repeat the first
        /// colour, so that no colour comes in that the image lacks.
        /// </summary>
        public ColorPalette CreatePalette(Bitmap source, int colorCount, int bitsPerPixel)
        {
            _Root = new Node();
            _Reducible = new List<Node>[8];
            for (var level = 0; level < 8; level++)
            {
                _Reducible[level] = new List<Node>();
            }
            _LeafCount = 0;

            var bpp = Image.GetPixelFormatSize(source.PixelFormat);
            // A 5-6-5 source is locked as 5-5-5, as Convert locks it.
            var lockFormat = source.PixelFormat == PixelFormat.Format16bppRgb565 ? PixelFormat.Format16bppRgb555 : source.PixelFormat;
            var data = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, lockFormat);
            try
            {
                for (var y = 0; y < source.Height; y++)
                {
                    var row = (byte*)data.Scan0.ToPointer() + (y * data.Stride);
                    for (var x = 0; x < source.Width; x++)
                    {
                        byte r, g, b;
                        if (bpp == 16)
                        {
                            // 5-5-5 channels land in the top five bits of a byte, as Convert reads them.
                            var word = *((ushort*)row + x);
                            r = (byte)((word & 31744) >> 7);
                            g = (byte)((word & 992) >> 2);
                            b = (byte)((word & 31) << 3);
                        }
                        else
                        {
                            // 24- and 32-bit pixels are stored as blue, green, red.
                            var pixel = row + (x * (bpp / 8));
                            r = *(pixel + 2);
                            g = *(pixel + 1);
                            b = *pixel;
                        }
                        AddColor(_Root, r, g, b, 0);
                        while (_LeafCount > colorCount)
                        {
                            Reduce();
                        }
                    }
                }
            }
            finally
            {
                source.UnlockBits(data);
            }

            var colors = new List<Color>();
            CollectColors(_Root, colors);

            var format = bitsPerPixel == 4 ? PixelFormat.Format4bppIndexed : PixelFormat.Format8bppIndexed;
            ColorPalette palette;
            // ColorPalette has no public constructor, so it is taken from a throwaway bitmap.
            using (var temp = new Bitmap(1, 1, format))
            {
                palette = temp.Palette;
            }
            for (var i = 0; i < palette.Entries.Length; i++)
            {
                palette.Entries[i] = colors[i < colors.Count ? i : 0];
            }
            return palette;
        }

        private void AddColor(Node node, byte r, byte g, byte b, int level)
        {
            if (node.IsLeaf)
            {
                node.Red += r;
                node.Green += g;
                node.Blue += b;
                node.Count++;
                return;
            }
            var shift = 7 - level;
            var index = (((r >> shift) & 1) << 2) | (((g >> shift) & 1) << 1) | ((b >> shift) & 1);
            var child = node.Children[index];
            if (child == null)
            {
                child = node.Children[index] = new Node();
                if (level + 1 == 8)
                {
                    child.IsLeaf = true;
                    _LeafCount++;
                }
                else
                {
                    _Reducible[level + 1].Add(child);
                }
            }
            AddColor(child, r, g, b, level + 1);
        }

        /// <summary>
        /// Merges the children of the last node added at the deepest level into that node.
        /// </summary>
        private void Reduce()
        {
            var level = 7;
            while (_Reducible[level].Count == 0)
            {
                level--;
            }
            var list = _Reducible[level];
            var node = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);

            var children = 0;
            for (var i = 0; i < 8; i++)
            {
                var child = node.Children[i];
                if (child == null)
                {
                    continue;
                }
                node.Red += child.Red;
                node.Green += child.Green;
                node.Blue += child.Blue;
                node.Count += child.Count;
                node.Children[i] = null;
                children++;
            }
            node.IsLeaf = true;
            _LeafCount -= children - 1;
        }

        private void CollectColors(Node node, List<Color> colors)
        {
            if (node.IsLeaf)
            {
                colors.Add(Color.FromArgb(255, (int)(node.Red / node.Count), (int)(node.Green / node.Count), (int)(node.Blue / node.Count)));
                return;
            }
            foreach (var child in node.Children)
            {
                if (child != null)
                {
                    CollectColors(child, colors);
                }
            }
        }
    }
}
