namespace XAMLStudioControls.Enums
{
    /// <summary>
    /// The part of an icon that a colour action applies to.
    /// </summary>
    public enum ColorActionTarget
    {
        All,
        Background,
        Symbol,
        Overlay
    }
}
