namespace Ixnerix.reView
{
    /// <summary>
    /// Result of the licence check; SharedFunctions.GetLicenseStatus gives it as an int.
    /// </summary>
    public enum LicenseStatus
    {
        Licensed,
        Trial,
        Expired,
        NotGenuine,
        BetaExpired
    }
}
