namespace XAMLIconStudio.ViewModel.Enums
{
    /// <summary>
    /// Whether a filter preset may be changed.
    /// </summary>
    public enum FilterType
    {
        System,
        SystemNotChangeable
    }
}
