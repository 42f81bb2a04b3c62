using QlmLicensing;

namespace Lorvinor.IsLicense
{
    /// <summary>
    /// Checks the stored keys with the licensing library.
    /// </summary>
    public class LicenseValidator
    {
        public LicenseValidator()
        {
            QlmLicense = new QlmLicense();
        }

        /// <summary>
        /// The licensing library's object, which holds the stored keys.
        /// </summary>
        public QlmLicense QlmLicense { get; private set; }

        /// <summary>
        /// Trial key of a server trial. No trial key is issued to this build.
        /// </summary>
        public string DefaultTrialKey { get { return null; } }

        /// <summary>
        /// Client trial key for tests. No trial key is issued to this build.
        /// </summary>
        public string TrialKeyForTest { get { return null; } }

        /// <summary>
        /// Whether the stored keys are an evaluation licence.
        /// </summary>
        public bool IsEvaluation { get; private set; }

        /// <summary>
        /// Whether the evaluation licence has expired.
        /// </summary>
        public bool EvaluationExpired { get; private set; }

        public void DeleteKeys()
        {
            QlmLicense.DeleteKeys();
        }

        /// <summary>
        /// Checks the stored keys for this computer and records whether they are an evaluation
        /// and whether it has expired.
        /// </summary>
        public bool ValidateLicenseAtStartup(string computerID, ref bool isServerTrial, ref string message)
        {
            string activationKey = string.Empty;
            string computerKey = string.Empty;
            QlmLicense.ReadKeys(ref activationKey, ref computerKey);

            bool isEvaluation = false;
            bool evaluationExpired = false;
            bool isValid = QlmLicense.ValidateLicense(activationKey, computerKey, computerID, ref isEvaluation, ref evaluationExpired, ref message);
            IsEvaluation = isEvaluation;
            EvaluationExpired = evaluationExpired;
            isServerTrial = isEvaluation && activationKey == DefaultTrialKey;
            return isValid;
        }
    }
}
