using System;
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
                int htmlColor = Convert.ToInt32(colorValue.Substring(1), 16);
                if (colorValue.Length <= 7)
                {
                    htmlColor |= unchecked((int)0xFF000000);
                }
                systemColor = System.Drawing.Color.FromArgb(htmlColor);
            }
            else
            {
                systemColor = System.Drawing.Color.FromName(colorValue);
            }
            return Color.FromArgb(systemColor.A, systemColor.R, systemColor.G, systemColor.B);
        }
    }
}
