namespace XAMLStudioControls.Enums
{
    /// <summary>
    /// The palettes offered for an indexed export.
    /// </summary>
    public enum ColorPalette
    {
        Default,
        Adaptive,
        Web,
        Windows
    }
}
