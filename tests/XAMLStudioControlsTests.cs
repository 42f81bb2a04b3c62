/*
 * Checks the XAMLStudioControls types that need no WPF: XML export settings, the supported palette
 * list, RGB to HSL round trips and the reading and saving of filter settings. Each test builds its
 * own input and shares no state. Only the filter test touches disk, and it works on a temporary
 * copy that it deletes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using XAMLStudioControls;
using XAMLStudioControls.Enums;
using XAMLStudioControls.Items;
using XAMLStudioControls.Utilities;
using XAMLStudioControls.Utilities.Xml2Objects;
using Xunit;

namespace Tests
{
    /// <summary>Part 003 where it touches no WPF type.</summary>
    public class XAMLStudioControlsTests
    {
        [Fact]
        public void ExportSettingsAreReadFromXml()
        {
            var settings = DeserializeXmlObjects.DeserializeObject<ExportSettings>(
                "<ExportSettings><OS Id='1' Name='Windows'><IconCategory Name='Toolbar'>" +
                "<Setting Size='16' SymbolSize='12' DPI='96' Color='32' Subfolder='s' Suffix='_16' Description='small' />" +
                "<Setting Size='32' /></IconCategory></OS><OS Name='Mac' /></ExportSettings>");
            Assert.Equal(new[] { "Windows", "Mac" }, settings.OperatingSystems.Select(o => o.ToString()));
            Assert.Equal("1", settings.OperatingSystems[0].Id);
            var category = settings.OperatingSystems[0].IconCategories.Single();
            Assert.Equal("Toolbar", category.Name);
            // The text joins Size, SymbolSize, DPI, Subfolder and Suffix with three spaces each,
            // and leaves out Color and Description, so Color is checked on the next line.
            Assert.Equal("16   12   96   s   _16", category.Settings[0].ToString());
            Assert.Equal("32", category.Settings[0].Color);
            // An absent attribute leaves the property null rather than empty.
            Assert.Null(category.Settings[1].DPI);
            // A root element other than ExportSettings throws instead of giving an empty object.
            Assert.Throws<InvalidOperationException>(() => DeserializeXmlObjects.DeserializeObject<ExportSettings>("<Other />"));
        }

        [Fact]
        public void SupportedPalettesTakeTheirNamesFromTheResources()
        {
            var items = ColorPaletteItem.SupportedPaletteItems;
            Assert.Equal(new[] { ColorPalette.Default, ColorPalette.Adaptive, ColorPalette.Web, ColorPalette.Windows }, items.Select(i => i.ColorPalette).ToArray());
            Assert.Equal(new[] { "Default", "Adaptive", "Web", "Windows" }, items.Select(i => i.Name));
            // The static Default is the list's first entry itself, not an equal copy.
            Assert.Same(ColorPaletteItem.Default, items[0]);
        }

        /// <summary>
        /// Hue is in degrees, while saturation and luminosity run from 0 to 255. For 51,102,153,
        /// luminosity is (153+51)/2 = 102 and saturation is 255*102/204 = 127.5. Blue is the
        /// largest channel, so hue is 240 - 30 = 210.
        /// </summary>
        [Theory]
        [InlineData(128, 128, 128, 0, 0, 128, 128, 128, 128)]      // a grey keeps its grey whatever the hue
        [InlineData(255, 0, 0, 0, 255, 127.5, 0, 255, 0)]          // pure red turns green 120 degrees on
        [InlineData(51, 102, 153, 210, 127.5, 102, 153, 51, 102)]    // a mixed colour
        public void HslColorConvertsFromRgbAndBack(int r, int g, int b, double hue, double saturation, double luminosity, int r2, int g2, int b2)
        {
            var hsl = new HSLColor(r, g, b);
            Assert.Equal(hue, hsl.Hue, 6);
            Assert.Equal(saturation, hsl.Saturation, 6);
            Assert.Equal(luminosity, hsl.Luminosity, 6);
            // With no hue change the exact channels must come back, so any rounding loss fails
            // here.
            Assert.Equal(Color.FromArgb(r, g, b), (Color)hsl);
            // The modulo keeps hue below 360. 210 + 120 = 330 turns the mixed colour into
            // 153,51,102, and a grey with saturation 0 stays the same.
            hsl.Hue = (hsl.Hue + 120) % 360;
            Assert.Equal(Color.FromArgb(r2, g2, b2), (Color)hsl);
        }

        [Fact]
        public void FilterSettingsReadTypedValuesAndWriteOnlyKnownKeys()
        {
            var path = Path.GetTempFileName();
            // Copying the defaults means Save never overwrites the shipped file in the output
            // folder.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultFilter.ini"), path, true);
            try
            {
                var settings = new FilterItem.Settings(path);
                Assert.Equal(0, settings["FilterType", typeof(int)]);
                Assert.Equal(255, settings["ColorActionItem.Symbol.Red", typeof(int)]);
                Assert.Equal(315.0, settings["ColorActionItem.Overlay.ShadowDirection", typeof(double)]);
                Assert.Equal("#FFFFFFFF", settings["ColorActionItem.Background.LightColor", typeof(string)]);
                // Each group of each target has an IsEnabled key of its own.
                foreach (var target in Enum.GetNames(typeof(ColorActionTarget)))
                    foreach (var group in Enum.GetNames(typeof(ColorActionGroup)))
                        Assert.Equal(false, settings["ColorActionItem." + target + "." + group + ".IsEnabled", typeof(bool)]);

                settings["ColorActionItem.All.IsHSL.IsEnabled"] = true;
                settings["ColorActionItem.All.IsEnabled"] = true;
                settings.Save(path);

                var reread = new FilterItem.Settings(path);
                Assert.Equal(true, reread["ColorActionItem.All.IsHSL.IsEnabled", typeof(bool)]);
                // Enabling one group leaves its sibling groups false after the round trip.
                Assert.Equal(false, reread["ColorActionItem.All.IsShadow.IsEnabled", typeof(bool)]);
                // The key without a group part was not written by Save, so the untyped indexer
                // returns null for it.
                Assert.Null(reread["ColorActionItem.All.IsEnabled"]);
            }
            finally { File.Delete(path); }
        }
    }
}
