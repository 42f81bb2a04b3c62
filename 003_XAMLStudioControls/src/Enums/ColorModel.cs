namespace XAMLStudioControls.Enums
{
    /// <summary>
    /// The colour models offered for an export.
    /// </summary>
    public enum ColorModel
    {
        RGB
    }
}
