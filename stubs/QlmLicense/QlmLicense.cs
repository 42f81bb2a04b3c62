// STAND-IN: a small replacement for the commercial licensing library that part 002
// (Lorvinor.IsLicense) calls, which no package registry serves. It holds only the members
// that IsLicenseMain, LicenseValidator and LicenseActivationFrm call. The keys live in the
// registry; every request meant for the licence server is refused here, with no network call,
// and no key is ever accepted.
using Microsoft.Win32;

namespace QlmLicensing
{
    public class QlmLicense
    {
        private const string KeysPath = @"Software\QlmLicenseStandIn";

        private static string Refusal(string request)
        {
            return "<error>The licence server refused the " + request + " request: this stand-in reaches no licence server.</error>";
        }

        /// <summary>
        /// Reads the stored keys; returns false, leaving both as they are, when none are stored.
        /// </summary>
        public bool ReadKeys(ref string activationKey, ref string computerKey)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(KeysPath))
            {
                if (key == null)
                {
                    return false;
                }
                activationKey = (string)key.GetValue("ActivationKey", activationKey);
                computerKey = (string)key.GetValue("ComputerKey", computerKey);
                return true;
            }
        }

        public void StoreKeys(string activationKey, string computerKey)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(KeysPath))
            {
                key.SetValue("ActivationKey", activationKey ?? string.Empty);
                key.SetValue("ComputerKey", computerKey ?? string.Empty);
            }
        }

        public void DeleteKeys()
        {
            Registry.CurrentUser.DeleteSubKeyTree(KeysPath, false);
        }

        /// <summary>
        /// Checks the keys for this computer. The stand-in accepts no key.
        /// </summary>
        public bool ValidateLicense(string activationKey, string computerKey, string computerID, ref bool isEvaluation, ref bool evaluationExpired, ref string message)
        {
            isEvaluation = false;
            evaluationExpired = false;
            message = string.IsNullOrEmpty(activationKey) ? "No license key is stored." : "The license key is not valid.";
            return false;
        }

        public void ActivateLicense(string webServiceUrl, string activationKey, string computerID, ref string response)
        {
            response = Refusal("activation");
        }

        public void RequestTrialKey(string webServiceUrl, string computerID, ref string response)
        {
            response = Refusal("trial key");
        }

        public void ReleaseLicense(string webServiceUrl, string activationKey, string computerID, ref string response)
        {
            response = Refusal("release");
        }

        /// <summary>
        /// Returns the latest version of the product, or null when the server names none.
        /// </summary>
        public string GetLatestVersion(string webServiceUrl, int productId, int majorVersion, int minorVersion, ref string downloadUrl, ref string latestUpdateNotes, ref string latestVersionDescription)
        {
            return null;
        }
    }
}
