/*
 * Turns a hex string or a colour name into a WPF Media Color. System.Drawing does the parsing, and
 * its ARGB channels are copied across.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace XAMLStudioControls.Extensions
{
    public static class MediaColorExtension
    {
        public static Color FromString(this Color color, string colorValue)
        {
            System.Drawing.Color systemColor;
            if (colorValue[0] == '#')
            {
                var hex = colorValue.Substring(1);
                // #RGB and #ARGB stand for #RRGGBB and #AARRGGBB, each digit doubled.
                if (hex.Length <= 4)
                    hex = string.Concat(hex.Select(c => new string(c, 2)));
                // Example: "#F80" doubles to "FF8800", which parses to 0x00FF8800 before the alpha
                // step below.
                int htmlColor = Convert.ToInt32(hex, 16);
                if (hex.Length <= 6)
                {
                    // Six or fewer digits carry no alpha, so the colour is made fully opaque;
                    // eight digits keep their own alpha.
                    htmlColor |= unchecked((int)0xFF000000);
                }
                systemColor = System.Drawing.Color.FromArgb(htmlColor);
            }
            else
            {
                systemColor = System.Drawing.Color.FromName(colorValue);
            }
            // Each channel is copied into the WPF colour one by one.
            return Color.FromArgb(systemColor.A, systemColor.R, systemColor.G, systemColor.B);
        }
    }
}
