/*
 * Keeps named colour filters as XML files under the user's local application-data folder, and
 * moves their values in and out of the shared ColorActionItem state. Each filter file begins as a
 * copy of an .ini template beside the executable; Settings then reads and overwrites the "add"
 * entries it holds. Activate loads a file's values into the colour action items for four targets,
 * and Save writes those items back, so the items act as the working copy between the two calls.
 * The static Filters list is built once: it creates any missing built-in filters, then loads every
 * filter file already on disk.
 */
namespace XAMLStudioControls.Items
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Media;
    using System.Xml.Linq;
    using log4net;
    using XAMLIconStudio.ViewModel.Enums;
    using XAMLStudioControls.Enums;
    using XAMLStudioControls.Extensions;

    public class FilterItem
    {
        #region Static

        private static readonly ILog Logger = LogManager.GetLogger(typeof(FilterItem));

        /// <summary>
        /// Lazily filled cache behind Filters; once built it is returned as is, so later file
        /// changes on disk do not show up in it.
        /// </summary>
        private static ObservableCollection<FilterItem> filters;

        /// <summary>
        /// Folder that holds every filter file; it is created on demand each time the path is read,
        /// so callers never meet a missing directory.
        /// </summary>
        private static string FiltersPath
        {
            get
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Constant.AppName);

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Makes a new filter on disk: the file is copied from the template first, because the
        /// Settings setter only changes keys that already exist, so writing FilterType into a
        /// missing or empty file would not take effect.
        /// </summary>
        public static FilterItem Create(FilterType filterType, string name)
        {
            var item = new FilterItem(filterType, name);
            item.InitFilters();

            var settings = item.OpenSettings();
            settings["FilterType", null] = (int)item.FilterType;
            settings.Save(item.FilterPath);

            return item;
        }

        /// <summary>
        /// Loads an existing filter by name and takes its FilterType from the stored integer; the
        /// file must already exist, since OpenSettings loads it without checking.
        /// </summary>
        public static FilterItem Create(string name)
        {
            var item = new FilterItem(name);

            var settings = item.OpenSettings();
            item.FilterType = (FilterType)Enum.ToObject(typeof(FilterType), settings["FilterType", typeof(int)]);

            return item;
        }

        /// <summary>
        /// Built on first access only. Built-in filters whose files are missing are created,
        /// configured and saved before the folder listing is loaded, so a fresh install gets them
        /// listed first and later runs find them among the files on disk.
        /// </summary>
        public static ObservableCollection<FilterItem> Filters
        {
            get
            {
                if (filters == null)
                {
                    filters = new ObservableCollection<FilterItem>();

                    // Names are taken before any built-in file is written, so a filter created
                    // below is added once, here, and not again by the loop at the end.
                    var filterNames = Directory.GetFiles(FiltersPath, "*.xml").Select(Path.GetFileNameWithoutExtension).ToList();

                    // Each system filter below starts from its new file, on colour actions of its
                    // own; the active ones and their target come back afterwards.
                    var currentTarget = ColorActionItem.CurrentTarget;
                    // Detach and the later Attach bracket the built-in setup, so the Activate, Set
                    // and Save calls below work on their own colour action items and leave the
                    // caller's items and target as they were.
                    var currentItems = ColorActionItem.Detach();

                    // This built-in filter is only written with its FilterType, so it keeps the
                    // values copied from the template and is not activated or saved.
                    if (filterNames.All(c => Path.GetFileName(c) != Constant.DisabledItemName))
                        filters.Add(Create(FilterType.System, Constant.DisabledItemName));

                    if (filterNames.All(c => Path.GetFileName(c) != Constant.HotItemName))
                    {
                        // Each fixed built-in filter follows the same order: load the template
                        // values through Activate, override one action group on all four targets,
                        // then Save so the overrides reach the file.
                        var item = Create(FilterType.SystemNotChangeable, Constant.HotItemName);
                        item.Activate();
                        item.SetHot(ColorActionTarget.All);
                        item.SetHot(ColorActionTarget.Background);
                        item.SetHot(ColorActionTarget.Overlay);
                        item.SetHot(ColorActionTarget.Symbol);
                        item.Save();
                        filters.Add(item);
                    }

                    if (filterNames.All(c => Path.GetFileName(c) != Constant.DisableItemName))
                    {
                        var item = Create(FilterType.SystemNotChangeable, Constant.DisableItemName);
                        item.Activate();
                        item.SetDisable(ColorActionTarget.All);
                        item.SetDisable(ColorActionTarget.Background);
                        item.SetDisable(ColorActionTarget.Overlay);
                        item.SetDisable(ColorActionTarget.Symbol);
                        item.Save();
                        filters.Add(item);
                    }

                    if (filterNames.All(c => Path.GetFileName(c) != Constant.BlackColorItemName))
                    {
                        var item = Create(FilterType.SystemNotChangeable, Constant.BlackColorItemName);
                        item.Activate();
                        item.SetColor(ColorActionTarget.All, "Black");
                        item.SetColor(ColorActionTarget.Background, "Black");
                        item.SetColor(ColorActionTarget.Overlay, "Black");
                        item.SetColor(ColorActionTarget.Symbol, "Black");
                        item.Save();
                        filters.Add(item);
                    }

                    if (filterNames.All(c => Path.GetFileName(c) != Constant.WhiteColorItemName))
                    {
                        var item = Create(FilterType.SystemNotChangeable, Constant.WhiteColorItemName);
                        item.Activate();
                        item.SetColor(ColorActionTarget.All, "White");
                        item.SetColor(ColorActionTarget.Background, "White");
                        item.SetColor(ColorActionTarget.Overlay, "White");
                        item.SetColor(ColorActionTarget.Symbol, "White");
                        item.Save();
                        filters.Add(item);
                    }

                    if (filterNames.All(c => Path.GetFileName(c) != Constant.RedColorItemName))
                    {
                        var item = Create(FilterType.SystemNotChangeable, Constant.RedColorItemName);
                        item.Activate();
                        item.SetColor(ColorActionTarget.All, "Red");
                        item.SetColor(ColorActionTarget.Background, "Red");
                        item.SetColor(ColorActionTarget.Overlay, "Red");
                        item.SetColor(ColorActionTarget.Symbol, "Red");
                        item.Save();
                        filters.Add(item);
                    }

                    if (filterNames.All(c => Path.GetFileName(c) != Constant.YellowColorItemName))
                    {
                        var item = Create(FilterType.SystemNotChangeable, Constant.YellowColorItemName);
                        item.Activate();
                        item.SetColor(ColorActionTarget.All, "Yellow");
                        item.SetColor(ColorActionTarget.Background, "Yellow");
                        item.SetColor(ColorActionTarget.Overlay, "Yellow");
                        item.SetColor(ColorActionTarget.Symbol, "Yellow");
                        item.Save();
                        filters.Add(item);
                    }

                    if (filterNames.All(c => Path.GetFileName(c) != Constant.GreenColorItemName))
                    {
                        var item = Create(FilterType.SystemNotChangeable, Constant.GreenColorItemName);
                        item.Activate();
                        item.SetColor(ColorActionTarget.All, "Green");
                        item.SetColor(ColorActionTarget.Background, "Green");
                        item.SetColor(ColorActionTarget.Overlay, "Green");
                        item.SetColor(ColorActionTarget.Symbol, "Green");
                        item.Save();
                        filters.Add(item);
                    }

                    if (filterNames.All(c => Path.GetFileName(c) != Constant.BlueColorItemName))
                    {
                        var item = Create(FilterType.SystemNotChangeable, Constant.BlueColorItemName);
                        item.Activate();
                        item.SetColor(ColorActionTarget.All, "Blue");
                        item.SetColor(ColorActionTarget.Background, "Blue");
                        item.SetColor(ColorActionTarget.Overlay, "Blue");
                        item.SetColor(ColorActionTarget.Symbol, "Blue");
                        item.Save();
                        filters.Add(item);
                    }

                    // Restores the detached items before the target, matching the order in which
                    // they were taken.
                    ColorActionItem.Attach(currentItems);
                    ColorActionItem.CurrentTarget = currentTarget;

                    // Every file found on disk, built-in or user-made, is loaded by name; its
                    // order follows what Directory.GetFiles returns.
                    foreach (var filterName in filterNames)
                    {
                        filters.Add(Create(filterName));
                    }
                }

                return filters;
            }
        }

        /// <summary>
        /// Enables the HSL group for one target with saturation 0 and luminance 20. It leaves
        /// CurrentTarget set to that target; Filters resets it afterwards.
        /// </summary>
        public void SetHot(ColorActionTarget target)
        {
            ColorActionItem.CurrentTarget = target;
            var hsl = ColorActionItem.Get(ColorActionGroup.IsHSL);
            hsl.IsEnabled = true;
            hsl.Saturation = 0;
            hsl.Luminance = 20;
        }

        /// <summary>
        /// Same as SetHot but with saturation -100 and luminance 10; CurrentTarget is left on the
        /// given target.
        /// </summary>
        public void SetDisable(ColorActionTarget target)
        {
            ColorActionItem.CurrentTarget = target;
            var hsl = ColorActionItem.Get(ColorActionGroup.IsHSL);
            hsl.IsEnabled = true;
            hsl.Saturation = -100;
            hsl.Luminance = 10;
        }

        /// <summary>
        /// Turns on the coloring group for one target with a fixed custom colour built from a
        /// colour name through the FromString extension, and selects the set-colour action.
        /// </summary>
        public void SetColor(ColorActionTarget target, string color)
        {
            var c = new Color();
            c = c.FromString(color);

            ColorActionItem.CurrentTarget = target;
            var coloring = ColorActionItem.Get(ColorActionGroup.IsColoring);
            coloring.IsEnabled = true;
            coloring.CustomColor = c;
            coloring.Action = ColorAction.IsColoringSetColor;
        }

        #endregion

        #region Properties

        public FilterType FilterType { get; set; }

        public string Name { get; set; }

        #endregion

        #region Ctor

        /// <summary>
        /// Used by Create for new filters, where the type is known up front.
        /// </summary>
        private FilterItem(FilterType filterType, string name)
        {
            FilterType = filterType;
            Name = name;
        }

        /// <summary>
        /// Used when loading from disk; FilterType stays at its default until Create reads it from
        /// the file.
        /// </summary>
        private FilterItem(string name)
        {
            Name = name;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Puts a template copy at FilterPath when no file exists yet; an existing filter file is
        /// never overwritten.
        /// </summary>
        private void InitFilters()
        {
            try
            {
                var applicationDirectory = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                var moduleName = Process.GetCurrentProcess().MainModule.ModuleName;

                // Strips every extension, not only the last: "App.vshost.exe" becomes "App.vshost"
                // and then "App", so the template is looked up as "App.ini".
                while (Path.HasExtension(moduleName))
                    moduleName = Path.GetFileNameWithoutExtension(moduleName);

                var defaultFilterPath = Path.Combine(applicationDirectory, $"{moduleName}.ini");
                var filterPath = FilterPath;

                if (!File.Exists(filterPath))
                    File.Copy(defaultFilterPath, filterPath);
            }
            catch (Exception ex)
            {
                // Failures such as a missing template are logged only; the caller then goes on,
                // and a later OpenSettings on a missing file will fail there.
                Logger.Error("", ex);
            }
        }

        /// <summary>
        /// Deletes only the file; the item stays in the cached Filters collection until it is
        /// removed from there.
        /// </summary>
        public void Remove()
        {
            File.Delete(FilterPath);
        }

        /// <summary>
        /// Loads all four targets from the file into the colour action items. InitializeFilter
        /// switches CurrentTarget for each target, so the caller's target is saved first and put
        /// back afterwards.
        /// </summary>
        public void Activate()
        {
            var settings = OpenSettings();

            var currentTarget = ColorActionItem.CurrentTarget;

            InitializeFilter(settings, ColorActionTarget.All);
            InitializeFilter(settings, ColorActionTarget.Background);
            InitializeFilter(settings, ColorActionTarget.Symbol);
            InitializeFilter(settings, ColorActionTarget.Overlay);

            ColorActionItem.CurrentTarget = currentTarget;
        }

        /// <summary>
        /// Opens the current file so that only keys already in it get new values, and restores
        /// CurrentTarget because SaveFilter changes it for each target.
        /// </summary>
        public void Save()
        {
            var settings = OpenSettings();

            var currentTarget = ColorActionItem.CurrentTarget;
            Save(settings);
            ColorActionItem.CurrentTarget = currentTarget;
        }

        /// <summary>
        /// Writes all four targets and then the whole document to FilterPath. Unlike the overload
        /// without arguments, this one leaves CurrentTarget on the last target written.
        /// </summary>
        public void Save(Settings settings)
        {
            SaveFilter(settings, ColorActionTarget.All);
            SaveFilter(settings, ColorActionTarget.Background);
            SaveFilter(settings, ColorActionTarget.Symbol);
            SaveFilter(settings, ColorActionTarget.Overlay);

            settings.Save(FilterPath);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Equality and hashing depend only on Name, compared case-sensitively, so two items with
        /// the same name but different FilterType count as equal in collections.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as FilterItem;

            if (item == null)
                return false;

            return item.Name.Equals(Name);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        /// <summary>
        /// Reads one target's values from the file into the colour action items that Get returns
        /// while CurrentTarget is set to that target. Keys are "ColorActionItem.&lt;Target&gt;."
        /// followed by either the group's string form, a dot and IsEnabled or Action, or a bare
        /// property name; for Background, colorShift.Red comes from
        /// "ColorActionItem.Background.Red".
        /// </summary>
        void InitializeFilter(Settings s, ColorActionTarget target)
        {
            try
            {
                ColorActionItem.CurrentTarget = target;
                var targetName = $"ColorActionItem.{Enum.GetName(typeof(ColorActionTarget), target)}.";

                ColorActionItem coloring = ColorActionItem.Get(ColorActionGroup.IsColoring);
                // The bool, int and double casts need the key present and parsable; a null or
                // unparsed string makes the cast throw, and the catch then skips every remaining
                // group for this target.
                coloring.IsEnabled = (bool)s[targetName + coloring.ActionGroup + "." + nameof(coloring.IsEnabled), typeof(bool)];
                coloring.Action = ConvertToColorAction(s[targetName + coloring.ActionGroup + "." + nameof(coloring.Action), typeof(int)]);
                coloring.CustomColor = ConvertToMediaColor((string)s[targetName + nameof(coloring.CustomColor), typeof(string)]);

                ColorActionItem colorChange = ColorActionItem.Get(ColorActionGroup.IsColorChange);
                colorChange.IsEnabled = (bool)s[targetName + colorChange.ActionGroup + "." + nameof(colorChange.IsEnabled), typeof(bool)];
                colorChange.Action = ConvertToColorAction(s[targetName + colorChange.ActionGroup + "." + nameof(colorChange.Action), typeof(int)]);

                ColorActionItem colorShift = ColorActionItem.Get(ColorActionGroup.IsColorShift);
                colorShift.IsEnabled = (bool)s[targetName + colorShift.ActionGroup + "." + nameof(colorShift.IsEnabled), typeof(bool)];
                colorShift.Red = (int)s[targetName + nameof(colorShift.Red), typeof(int)];
                colorShift.Green = (int)s[targetName + nameof(colorShift.Green), typeof(int)];
                colorShift.Blue = (int)s[targetName + nameof(colorShift.Blue), typeof(int)];

                ColorActionItem colorOption = ColorActionItem.Get(ColorActionGroup.IsColorOption);
                colorOption.IsEnabled = (bool)s[targetName + colorOption.ActionGroup + "." + nameof(colorOption.IsEnabled), typeof(bool)];
                colorOption.Action = ConvertToColorAction(s[targetName + colorOption.ActionGroup + "." + nameof(colorOption.Action), typeof(int)]);

                ColorActionItem contrastBrightness = ColorActionItem.Get(ColorActionGroup.IsContrastBrightness);
                contrastBrightness.IsEnabled = (bool)s[targetName + contrastBrightness.ActionGroup + "." + nameof(contrastBrightness.IsEnabled), typeof(bool)];
                contrastBrightness.IsContrast = (bool)s[targetName + nameof(contrastBrightness.IsContrast), typeof(bool)];
                contrastBrightness.Contrast = (double)s[targetName + nameof(contrastBrightness.Contrast), typeof(double)];
                contrastBrightness.IsBrightness = (bool)s[targetName + nameof(contrastBrightness.IsBrightness), typeof(bool)];
                contrastBrightness.Brightness = (double)s[targetName + nameof(contrastBrightness.Brightness), typeof(double)];

                ColorActionItem hsl = ColorActionItem.Get(ColorActionGroup.IsHSL);
                hsl.IsEnabled = (bool)s[targetName + hsl.ActionGroup + "." + nameof(hsl.IsEnabled), typeof(bool)];
                hsl.Hue = (double)s[targetName + nameof(hsl.Hue), typeof(double)];
                hsl.Saturation = (double)s[targetName + nameof(hsl.Saturation), typeof(double)];
                hsl.Luminance = (double)s[targetName + nameof(hsl.Luminance), typeof(double)];

                ColorActionItem shadow = ColorActionItem.Get(ColorActionGroup.IsShadow);
                shadow.IsEnabled = (bool)s[targetName + shadow.ActionGroup + "." + nameof(shadow.IsEnabled), typeof(bool)];
                shadow.ShadowDirection = (double)s[targetName + nameof(shadow.ShadowDirection), typeof(double)];
                shadow.ShadowColor = ConvertToMediaColor((string)s[targetName + nameof(shadow.ShadowColor), typeof(string)]);
                shadow.ShadowOpacity = (double)s[targetName + nameof(shadow.ShadowOpacity), typeof(double)];

                ColorActionItem bitonal = ColorActionItem.Get(ColorActionGroup.IsBitonal);
                bitonal.IsEnabled = (bool)s[targetName + bitonal.ActionGroup + "." + nameof(bitonal.IsEnabled), typeof(bool)];
                bitonal.DarkColor = ConvertToMediaColor((string)s[targetName + nameof(bitonal.DarkColor), typeof(string)]);
                bitonal.LightColor = ConvertToMediaColor((string)s[targetName + nameof(bitonal.LightColor), typeof(string)]);
                bitonal.BitonalThreshold = (double)s[targetName + nameof(bitonal.BitonalThreshold), typeof(double)];
            }
            catch (Exception ex)
            {
                Logger.Error("", ex);
            }
        }

        /// <summary>
        /// Mirror of InitializeFilter with the same key names, so every value written here can be
        /// read back there. Keys missing from the file are dropped silently by the Settings setter.
        /// </summary>
        void SaveFilter(Settings s, ColorActionTarget target)
        {
            try
            {
                ColorActionItem.CurrentTarget = target;
                var targetName = $"ColorActionItem.{Enum.GetName(typeof(ColorActionTarget), target)}.";

                ColorActionItem coloring = ColorActionItem.Get(ColorActionGroup.IsColoring);
                s[targetName + coloring.ActionGroup + "." + nameof(coloring.IsEnabled), null] = coloring.IsEnabled;
                s[targetName + coloring.ActionGroup + "." + nameof(coloring.Action), null] = (int)coloring.Action;
                // WPF colours are written in their string form, such as "#FFFF0000", which
                // ConvertToMediaColor reads back through its '#' branch.
                s[targetName + nameof(coloring.CustomColor), null] = coloring.CustomColor.ToString();

                ColorActionItem colorChange = ColorActionItem.Get(ColorActionGroup.IsColorChange);
                s[targetName + colorChange.ActionGroup + "." + nameof(colorChange.IsEnabled), null] = colorChange.IsEnabled;
                s[targetName + colorChange.ActionGroup + "." + nameof(colorChange.Action), null] = (int)colorChange.Action;

                ColorActionItem colorShift = ColorActionItem.Get(ColorActionGroup.IsColorShift);
                s[targetName + colorShift.ActionGroup + "." + nameof(colorShift.IsEnabled), null] = colorShift.IsEnabled;
                s[targetName + nameof(colorShift.Red), null] = colorShift.Red;
                s[targetName + nameof(colorShift.Green), null] = colorShift.Green;
                s[targetName + nameof(colorShift.Blue), null] = colorShift.Blue;

                ColorActionItem colorOption = ColorActionItem.Get(ColorActionGroup.IsColorOption);
                s[targetName + colorOption.ActionGroup + "." + nameof(colorOption.IsEnabled), null] = colorOption.IsEnabled;
                s[targetName + colorOption.ActionGroup + "." + nameof(colorOption.Action), null] = (int)colorOption.Action;

                ColorActionItem contrastBrightness = ColorActionItem.Get(ColorActionGroup.IsContrastBrightness);
                s[targetName + contrastBrightness.ActionGroup + "." + nameof(contrastBrightness.IsEnabled), null] = contrastBrightness.IsEnabled;
                s[targetName + nameof(contrastBrightness.IsContrast), null] = contrastBrightness.IsContrast;
                s[targetName + nameof(contrastBrightness.Contrast), null] = contrastBrightness.Contrast;
                s[targetName + nameof(contrastBrightness.IsBrightness), null] = contrastBrightness.IsBrightness;
                s[targetName + nameof(contrastBrightness.Brightness), null] = contrastBrightness.Brightness;

                ColorActionItem hsl = ColorActionItem.Get(ColorActionGroup.IsHSL);
                s[targetName + hsl.ActionGroup + "." + nameof(hsl.IsEnabled), null] = hsl.IsEnabled;
                s[targetName + nameof(hsl.Hue), null] = hsl.Hue;
                s[targetName + nameof(hsl.Saturation), null] = hsl.Saturation;
                s[targetName + nameof(hsl.Luminance), null] = hsl.Luminance;

                ColorActionItem shadow = ColorActionItem.Get(ColorActionGroup.IsShadow);
                s[targetName + shadow.ActionGroup + "." + nameof(shadow.IsEnabled), null] = shadow.IsEnabled;
                s[targetName + nameof(shadow.ShadowDirection), null] = shadow.ShadowDirection;
                s[targetName + nameof(shadow.ShadowColor), null] = shadow.ShadowColor.ToString();
                s[targetName + nameof(shadow.ShadowOpacity), null] = shadow.ShadowOpacity;

                ColorActionItem bitonal = ColorActionItem.Get(ColorActionGroup.IsBitonal);
                s[targetName + bitonal.ActionGroup + "." + nameof(bitonal.IsEnabled), null] = bitonal.IsEnabled;
                s[targetName + nameof(bitonal.DarkColor), null] = bitonal.DarkColor.ToString();
                s[targetName + nameof(bitonal.LightColor), null] = bitonal.LightColor.ToString();
                s[targetName + nameof(bitonal.BitonalThreshold), null] = bitonal.BitonalThreshold;
            }
            catch (Exception ex)
            {
                // A failure leaves the rest of this target unwritten but lets the other targets
                // and the file save go on.
                Logger.Error("", ex);
            }
        }

        /// <summary>
        /// Accepts the boxed int from the Settings indexer and maps it to the enum, including
        /// numbers that name no ColorAction member.
        /// </summary>
        ColorAction ConvertToColorAction(object o)
        {
            return (ColorAction)Enum.ToObject(typeof(ColorAction), o);
        }

        /// <summary>
        /// Empty or missing values become Transparent. A '#' value is read as one hexadecimal
        /// number in ARGB order: "#FF0000FF" gives A=255, R=0, G=0, B=255, while a six-digit value
        /// such as "#0000FF" leaves alpha at 0. Anything else is treated as a known colour name.
        /// </summary>
        Color ConvertToMediaColor(string value)
        {
            if (string.IsNullOrEmpty(value))
                return System.Windows.Media.Colors.Transparent;

            System.Drawing.Color c;

            if (value[0] == '#')
                c = System.Drawing.Color.FromArgb(Convert.ToInt32(value.Substring(1), 16));
            else
                c = System.Drawing.Color.FromName(value);

            return System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        #endregion

        /// <summary>
        /// Each call loads a fresh copy of the file, so changes through one Settings object are not
        /// seen by another until it is saved and reopened.
        /// </summary>
        public Settings OpenSettings()
        {
            return new Settings(FilterPath);
        }

        /// <summary>
        /// The filter's file is named after Name, so renaming an item points it at a different
        /// file.
        /// </summary>
        string FilterPath => Path.Combine(FiltersPath, $"{Name}.xml");

        bool FilterExists => File.Exists(FilterPath);

        #region Settings class

        /// <summary>
        /// Thin key/value view over a loaded XML document: every "add" element at any depth is an
        /// entry, its first attribute's value is the key and its text is the value.
        /// </summary>
        public class Settings
        {
            readonly XDocument xmlData;

            public Settings(string fullPath)
            {
                xmlData = XDocument.Load(fullPath);

                XElement filterData = xmlData.Root;

                if (filterData != null)
                {
                    // Elements is set only when the document has a root; the list keeps references
                    // into xmlData, so values set through it are written out by Save.
                    Elements = filterData.Descendants("add").ToList();
                }
            }

            List<XElement> Elements { get; set; }

            /// <summary>
            /// The type argument only matters on read; the setter callers pass null for it.
            /// </summary>
            public object this[string key, Type type = null]
            {
                get
                {
                    // When several entries share a key, the first one in document order wins, both
                    // here and in the setter.
                    var element = Elements.FirstOrDefault(c => c.FirstAttribute.Value.Equals(key));

                    if (element == null)
                        return null;

                    // Each typed branch returns the parsed value only when parsing succeeds;
                    // otherwise it falls through and the raw text is returned, so a caller casting
                    // to bool, int or double then gets an exception.
                    if (type == typeof(bool))
                        if (bool.TryParse(element.Value, out var temp))
                            return temp;

                    if (type == typeof(int))
                        if (int.TryParse(element.Value, out var temp))
                            return temp;

                    if (type == typeof(double))
                        if (double.TryParse(element.Value, out var temp))
                            return temp;

                    // With no type, or a type other than bool, int or double, the raw element text
                    // comes back as a string.
                    return element.Value;
                }
                set
                {
                    // Only existing entries are updated; an unknown key is ignored and never
                    // added, which is why every filter starts from the template file.
                    var element = Elements.FirstOrDefault(c => c.FirstAttribute.Value.Equals(key));

                    if (element == null)
                        return;

                    // Values are stored as text through Convert.ToString, so bools become "True"
                    // or "False", which bool.TryParse reads back.
                    element.Value = Convert.ToString(value);
                }
            }

            /// <summary>
            /// Writes the whole loaded document, including parts not touched through the indexer,
            /// to the given path.
            /// </summary>
            public void Save(string fullPath)
            {
                xmlData.Save(fullPath);
            }
        }

        #endregion
    }
}
