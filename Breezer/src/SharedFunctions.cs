using System;
using System.Windows;
using Ixnerix.Breezer.Services;
using Ixnerix.Shared.Licensing;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// Result of Breezer's licence check.
    /// </summary>
    public enum LicenseStates
    {
        Licensed,
        LicenseNotFound,
        LicenseTampered,
        BetaExpired
    }

    /// <summary>
    /// Helpers of the whole program: messages, the usage identity and the licence check.
    /// </summary>
    internal static class SharedFunctions
    {
        #region Private field/s

        private static LicenseStates? licenseState;

        #endregion
        #region Public method/s

        /// <summary>
        /// Keeps the last length characters of a long path behind "...", so the end of the path,
        /// the folder that matters, stays readable.
        /// </summary>
        public static string TruncatePath(string path, int length)
        {
            if (path == null || path.Length <= length)
                return path;

            return "..." + path.Substring(path.Length - (length - 3));
        }

        public static void ShowErrorBox(string message)
        {
            MessageBox.Show(message, ServiceBase.Settings.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Query that carries the usage identity made on the first run to the vendor's pages.
        /// </summary>
        public static string GetIdentityUri()
        {
            return "?uid=" + ServiceBase.Settings.LastUsageReportIdentity.ToString("N");
        }

        #endregion
        #region License

        /// <summary>
        /// Works out the licence state: the beta's end, then the licence file of this machine.
        /// </summary>
        /// <param name="recheck">Check again even when this run has already checked.</param>
        public static void CheckLicense(bool recheck)
        {
            if (licenseState.HasValue && !recheck)
                return;

            if (DateTime.Now > ServiceBase.Settings.BetaExpirationDate)
                licenseState = LicenseStates.BetaExpired;
            else if (!LicenseFile.Exists("Breezer"))
                licenseState = LicenseStates.LicenseNotFound;
            else
                licenseState = LicenseFile.IsGenuine("Breezer") ? LicenseStates.Licensed : LicenseStates.LicenseTampered;
        }

        /// <summary>
        /// The state of the last CheckLicense.
        /// </summary>
        public static LicenseStates GetLicenseStatus()
        {
            return licenseState.Value;
        }

        #endregion
    }
}
