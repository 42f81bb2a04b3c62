namespace Lorvinor.IsLicense
{
    /// <summary>
    /// What the update check found: the latest version, where to get it and its notes per language.
    /// </summary>
    public class UpdateInfo
    {
        public string Response { get; set; }
        public string DownloadUrl { get; set; }
        public string CurrentVersion { get; set; }
        public string DeNotes { get; set; }
        public string EnNotes { get; set; }
        public string ZhNotes { get; set; }
        public bool NewVersionFound { get; set; }
    }
}
