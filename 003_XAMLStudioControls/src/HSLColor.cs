/*
 * Converts between RGB and hue, saturation and luminosity. The constructor scales each channel to
 * 0..1, takes luminosity as the midpoint of the largest and smallest channel and saturation from
 * their spread, and stores hue in degrees and the other two scaled to 255. The implicit conversion
 * to Color reverses this through ToChannel, once per channel, with the hue offset by plus or minus
 * a third.
 */
using System;
using System.Drawing;

namespace XAMLStudioControls
{
    /// <summary>
    /// A colour as hue (0 to 360 degrees), saturation and luminosity (0 to 255 each).
    /// </summary>
    public class HSLColor
    {
        public HSLColor(int red, int green, int blue)
        {
            double r = red / 255.0, g = green / 255.0, b = blue / 255.0;
            double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b));
            double delta = max - min;
            double luminosity = (max + min) / 2;
            double saturation = 0, hue = 0;
            // A grey has no spread, so hue and saturation stay 0; for example (200, 200, 200)
            // keeps a luminosity of 200.
            if (delta > 0)
            {
                saturation = luminosity > 0.5 ? delta / (2 - max - min) : delta / (max + min);
                // The largest channel picks the hue sector. Adding 6 keeps a red hue with more
                // blue than green positive: (255, 0, 128) gives about 330 degrees.
                if (max == r)
                    hue = (g - b) / delta + (g < b ? 6 : 0);
                else if (max == g)
                    hue = (b - r) / delta + 2;
                else
                    hue = (r - g) / delta + 4;
            }
            Hue = hue * 60;
            Saturation = saturation * 255;
            Luminosity = luminosity * 255;
        }

        public double Hue { get; set; }

        public double Saturation { get; set; }

        public double Luminosity { get; set; }

        public static implicit operator Color(HSLColor hsl)
        {
            double s = hsl.Saturation / 255, l = hsl.Luminosity / 255, h = hsl.Hue / 360;
            // With no saturation the grey is returned directly; otherwise q and p are the upper
            // and lower bounds of the channel values.
            if (s <= 0)
            {
                int gray = (int)Math.Round(l * 255);
                return Color.FromArgb(gray, gray, gray);
            }
            double q = l < 0.5 ? l * (1 + s) : l + s - l * s;
            double p = 2 * l - q;
            return Color.FromArgb(ToChannel(p, q, h + 1 / 3.0), ToChannel(p, q, h), ToChannel(p, q, h - 1 / 3.0));
        }

        private static int ToChannel(double p, double q, double t)
        {
            // h plus or minus a third can leave the 0..1 range, so t is wrapped back into it
            // first.
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            double value = t < 1 / 6.0 ? p + (q - p) * 6 * t
                : t < 1 / 2.0 ? q
                : t < 2 / 3.0 ? p + (q - p) * (2 / 3.0 - t) * 6
                : p;
            return (int)Math.Round(value * 255);
        }
    }
}
