namespace Lorvinor.IsLicense
{
    /// <summary>
    /// The licence state that CheckLicense returns.
    /// </summary>
    public enum LicenseState
    {
        Valid,
        NotValid,
        Evaluation,
        Expired
    }
}
