namespace XAMLStudioControls.Enums
{
    /// <summary>
    /// A group of colour actions; each target holds one ColorActionItem per group.
    /// </summary>
    public enum ColorActionGroup
    {
        IsColoring,
        IsColorChange,
        IsColorShift,
        IsColorOption,
        IsContrastBrightness,
        IsHSL,
        IsShadow,
        IsBitonal
    }
}
