namespace XAMLStudioControls
{
    /// <summary>
    /// The folder of the filter presets and the names of the system filters, which are also
    /// their file names.
    /// </summary>
    public static class Constant
    {
        public const string AppName = "XAMLStudioControls";
        public const string DisabledItemName = "None";
        public const string HotItemName = "Hot";
        public const string DisableItemName = "Disabled";
        public const string BlackColorItemName = "Black";
        public const string WhiteColorItemName = "White";
        public const string RedColorItemName = "Red";
        public const string YellowColorItemName = "Yellow";
        public const string GreenColorItemName = "Green";
        public const string BlueColorItemName = "Blue";
    }
}
