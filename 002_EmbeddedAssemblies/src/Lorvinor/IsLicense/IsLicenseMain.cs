using System;
using System.Linq;
using log4net;
using System.Security.Cryptography;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Threading;

namespace Lorvinor.IsLicense
{
    public class IsLicenseMain
    {
        #region CLASS FIELDS

        /// <summary>
        /// License Server Url
        /// </summary>
    protected internal const string QlmWebServiceUrl = "http://license-server.example/Qlm/QlmService.asmx";

        /// <summary>
        /// License ProductId (Id number of the License Product)
        /// </summary>
    protected const int QlmProductId = 3;

        /// <summary>
        /// License MajorVersion
        /// </summary>
    protected const int QlmMajorVersion = 1;

        /// <summary>
        /// License MinorVersion
        /// </summary>
    protected const int QlmMinorVersion = 0;

        /// <summary>
        /// default trial key of license validator
        /// </summary>
        private string defaultTrialKey = string.Empty;

        /// <summary>
        /// Client trial key for test on the windows service device.
        /// </summary>
        private string clientTrialKeyByDefault = string.Empty;

        /// <summary>
        /// is server trial 
        /// </summary>
        private bool isServerTrial;

        /// <summary>
        /// message of license validator
        /// </summary>
        private string testMessage = string.Empty;

        /// <summary>
        /// license validator
        /// </summary>
        LicenseValidator iqlmLicense;

        #endregion

        #region CONSTRUCTOR

        public IsLicenseMain()
        {
            iqlmLicense = new LicenseValidator();
            defaultTrialKey = iqlmLicense.DefaultTrialKey;
            clientTrialKeyByDefault = iqlmLicense.TrialKeyForTest;
            bool isLicenseValidAtStartup = ValidateLicenseAtStartup();
        }

        #endregion

        #region log4net
        private static readonly ILog logger = LogManager.GetLogger(typeof(IsLicenseMain));
        #endregion

        #region APIs

        /// <summary>
        /// This method is the central point for checking the license state.
        /// </summary>
        /// <returns>LicenseState</returns>
        public LicenseState CheckLicense()
        {
            try
            {
                bool isLicenseValidAtStartup = ValidateLicenseAtStartup();
                if (YourActivationKey == clientTrialKeyByDefault)
                {
                    //if user select "Continue update with Client trial key" radio button, program should run as "Evaluation".
                    logger.InfoFormat("IsLicenseMain - CheckLicense <1>- LicenseState -<{0}> in 1st [if], YourActivationKey:<{1}>, iqlmLicense.EvaluationExpired: <{2}>.", LicenseState.Evaluation, MaskKey(YourActivationKey), iqlmLicense.EvaluationExpired);
                    //show the activation form to get the right ActivationKey and ComputerKey for the update server.
                    ShowActivationView();
                    return LicenseState.Evaluation;
                }
                else if (iqlmLicense.IsEvaluation == true && iqlmLicense.EvaluationExpired == true)
                {   //License was already validated, but in the meantime the time has expired.
                    logger.InfoFormat("IsLicenseMain - CheckLicense <2>- LicenseState -<{0}>, iqlmLicense.IsEvaluation: <{1}>, iqlmLicense.EvaluationExpired: <{2}>.", LicenseState.Expired, iqlmLicense.IsEvaluation, iqlmLicense.EvaluationExpired);
                    ShowActivationView();
                    return LicenseState.Expired;
                }
                else
                {   //check if productKey, activationKey and computerKey are saved.
                    if (YourActivationKey == defaultTrialKey)
                    {
                        if (string.IsNullOrEmpty(YourComputerKey) && iqlmLicense.IsEvaluation == true)
                        {
                            if (iqlmLicense.EvaluationExpired == false)
                            {
                                logger.InfoFormat("IsLicenseMain - CheckLicense <3>- LicenseState -<{0}>, YourActivationKey:<{1}>, YourComputerKey:<{2}>, iqlmLicense.IsEvaluation: <{3}>, iqlmLicense.EvaluationExpired: <{4}>.", LicenseState.Evaluation, MaskKey(YourActivationKey), MaskKey(YourComputerKey), iqlmLicense.IsEvaluation, iqlmLicense.EvaluationExpired);
                                //local server and client trial
                                ShowActivationView();
                                return LicenseState.Evaluation;
                            }
                        }
                    }
                }

                if (isLicenseValidAtStartup)
                {
                    if (!string.IsNullOrEmpty(YourComputerKey))
                    {
                        logger.InfoFormat("IsLicenseMain - CheckLicense <4>- LicenseState -<{0}>; YourActivationKey: <{1}>; YourComputerKey: <{2}>.", LicenseState.Valid, MaskKey(YourActivationKey), MaskKey(YourComputerKey));
                        logger.Info(YourActivationKey == defaultTrialKey ? "This is a Server trial license." : "This license is a full license.");
                        //YourActivationKey and YourComputerKey exist, so the license has been paid:
                        return LicenseState.Valid;
                    }
                }
                ShowActivationView();
                logger.Info("IsLicenseMain - CheckLicense <5>- This is neither a valid license nor an evaluation license key.");
                return LicenseState.NotValid;
            }
            catch (Exception ex)
            {
                logger.Error("IsLicenseMain - CheckLicense <6>- License validation failed. E:", ex);
                return LicenseState.NotValid;
            }

        }

        /// <summary>
        /// Get activation key that is stored in the registry.
        /// </summary>
        public string YourActivationKey
        {
            get
            {
                string activationKey = string.Empty;
                string computerKey = string.Empty;

                bool readResult = iqlmLicense.QlmLicense.ReadKeys(ref activationKey, ref computerKey);
                return activationKey;
            }
        }


        /// <summary>
        /// Get computer key that is stored in the registry.
        /// </summary>
        public string YourComputerKey
        {
            get
            {
                string activationKey = string.Empty;
                string computerKey = string.Empty;

                bool readResult = iqlmLicense.QlmLicense.ReadKeys(ref activationKey, ref computerKey);
                return computerKey;
            }
        }

        /// <summary>
        /// Get the machine name of the current device.
        /// </summary>
        public string YourMachineName
        {
            get
            {
                return Environment.MachineName;
            }
        }

        /// <summary>
        /// Release the activation key for current production and machine,
        /// </summary>
        public string ReleaseLicenseKey()
        {
            bool isSuccess = false;
            string resultReturnMessage = null;
            try
            {
                logger.InfoFormat("IsLicenseMain - ReleaseLicenseKey, releasing YourActivationKey:<{0}> on device <{1}>.", MaskKey(YourActivationKey), YourMachineName);

                iqlmLicense.QlmLicense.ReleaseLicense(QlmWebServiceUrl, YourActivationKey, YourMachineName, ref resultReturnMessage);
                System.Threading.Thread.Sleep(3000);

                logger.InfoFormat("IsLicenseMain - ReleaseLicenseKey, resultReturnMessage <{0}> from license server after releasing the license key.", resultReturnMessage);

                if (resultReturnMessage != null && resultReturnMessage != string.Empty)
                {
                    XDocument licenseRoot = XDocument.Parse(resultReturnMessage);
                    resultReturnMessage = licenseRoot.Root.Value;
                    if (resultReturnMessage.Contains(YourActivationKey))
                    {
                        //release the latest key in server successfully
                        //delete the latest activation key and latest PC key in client
                        isSuccess = true;
                    }
                }
                else
                {
                    resultReturnMessage = "The key release from the license server got no response.";
                }
                return resultReturnMessage;
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("IsLicenseMain - ReleaseLicenseKey- QlmWebServiceUrl, result returned from server as error <{0}>.", ex.Message);
                return ex.Message;
            }
            finally
            {
                logger.InfoFormat("IsLicenseMain - ReleaseLicenseKey - released the license key successfully? <{0}>.", isSuccess);
                if (isSuccess)
                {
                    DeleteKeys();
                }
            }
        }

        /// <summary>
        /// Delete the activation key and computer key in device.
        /// </summary>
        private void DeleteKeys()
        {
            try
            {
                logger.InfoFormat("IsLicenseMain - DeleteKeys - Deleting YourActivationKey:<{0}> and YourComputerKey:<{1}> from the system.", MaskKey(YourActivationKey), MaskKey(YourComputerKey));
                iqlmLicense.DeleteKeys();
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("IsLicenseMain - DeleteKeys - E:{0}", ex.Message);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Shortens a license key for logging.
        /// </summary>
        private static string MaskKey(string key)
        {
            if (string.IsNullOrEmpty(key)) return key;
            return key.Length <= 4 ? "****" : "****" + key.Substring(key.Length - 4);
        }

        /// <summary>
        /// Show the activationFrm for "Get a Free Trial License Key Now" and "Activate License"
        /// </summary>
        private void ShowActivationView()
        {
            try
            {
                LicenseActivationFrm frm = new LicenseActivationFrm();
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                logger.Error("", ex);
            }
        }

        #region Auto update license code
        /// <summary>
        /// Event handler for new version detected.
        /// </summary>
        public delegate void NewVersionDetectedEventHandler(Object sender, NewVersionDetectedEventArgs args);
        /// <summary>
        /// fires when new version is detected.
        /// </summary>
        public event NewVersionDetectedEventHandler NewVersionDetected;

        /// <summary>
        /// event argument
        /// </summary>
        public class NewVersionDetectedEventArgs : EventArgs
        {
            /// <summary>
            /// Creates the event arguments.
            /// </summary>
            public NewVersionDetectedEventArgs(UpdateInfo updateInfo)
            {
                this.UpdateInfo = updateInfo;
            }

            /// <summary>
            /// VersionInfo of updates available.
            /// </summary>
            public UpdateInfo UpdateInfo { get; set; }

        }

        /// <summary>
        /// OnNewVersionDetected event is raised when new version is found
        /// </summary>
        private void OnNewVersionDetected(NewVersionDetectedEventArgs args)
        {
            if (NewVersionDetected == null) return;
            NewVersionDetected(this, args);
        }

        /// <summary>
        /// fires check for updates in background task
        /// </summary>
        public void CheckForUpdates()
        {
            //The check for updates uses a background task created with the TPL(Task Parallel Library).
            var uiScheduler = Dispatcher.CurrentDispatcher;
            var t = Task.Factory.StartNew(() =>
            {
                try
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
                    Version currentVersion = Version.Parse(fileVersionInfo.FileVersion);

                    var updateInfo = CheckUpdate(currentVersion);

                    if (updateInfo.NewVersionFound == false) return;
                    uiScheduler.Invoke(DispatcherPriority.Normal, new Action(() => { OnNewVersionDetected(new NewVersionDetectedEventArgs(updateInfo)); }));
                }
                catch (Exception ex)
                {
                    logger.Error("", ex);
                }
            });
        }

        /// <summary>
        /// check update
        /// </summary>
        private UpdateInfo CheckUpdate(Version clientVersion)
        {
            if (clientVersion == null) throw new ArgumentNullException("clientVersion");
            string downloadUrl = string.Empty;
            string latestUpdateNoteKeyValue = string.Empty; //Update notes per language. For example: "<LatestUpdateNote><de>Testnotes<\/de><\/LatestUpdateNote>"
            string latestVersionDescription = string.Empty; //the news of new features: 
            UpdateInfo updateInfo = new UpdateInfo();
            string strVersion = iqlmLicense.QlmLicense.GetLatestVersion(QlmWebServiceUrl, QlmProductId, QlmMajorVersion, QlmMinorVersion, ref downloadUrl, ref latestUpdateNoteKeyValue, ref latestVersionDescription);
            if (String.IsNullOrEmpty(strVersion))
            {
                logger.Info("No updates found.");
                return updateInfo;
            }
            Version version = new Version(strVersion);
            if (version > clientVersion)
            {
                updateInfo.Response = version.ToString();
                updateInfo.DownloadUrl = downloadUrl;
                updateInfo.CurrentVersion = clientVersion.ToString();
                updateInfo.NewVersionFound = true;

                if (!string.IsNullOrEmpty(latestUpdateNoteKeyValue))
                {
                    var updateNoteGerman = latestUpdateNoteKeyValue.Split(new string[] { "<de>" }, StringSplitOptions.None);
                    var updateNoteEn = latestUpdateNoteKeyValue.Split(new string[] { "<en>" }, StringSplitOptions.None);
                    var updateNoteCn = latestUpdateNoteKeyValue.Split(new string[] { "<cn>" }, StringSplitOptions.None);
                    updateInfo.DeNotes = updateNoteGerman[1];
                    updateInfo.EnNotes = updateNoteEn[1];
                    updateInfo.ZhNotes = updateNoteCn[1];
                }
            }
            else
            {
                updateInfo.Response = "No updates found.";
            }
            return updateInfo;
        }

         #endregion

        #region Start Up Validation

        /// <summary>
        /// validate license at program start.
        /// </summary>
        /// <returns>true indicates passed, retrun value saved in message.</returns>
        private bool ValidateLicenseAtStartup()
        {
            bool validateResult = iqlmLicense.ValidateLicenseAtStartup(Environment.MachineName, ref isServerTrial, ref testMessage);

            try
            {
                logger.InfoFormat("LicensePlugIn - ValidateLicenseAtStartup - <ValidateLicenseAtStartup> is passed? <{0}>, message: <{1}>.", validateResult, testMessage);
            }
            catch (Exception ex)
            {
                logger.InfoFormat("LicensePlugIn - ValidateLicenseAtStartup - <ValidateLicenseAtStartup> E:{0}", ex.Message);

                logger.InfoFormat("LicensePlugIn - ValidateLicenseAtStartup - <ValidateLicenseAtStartup> is passed? <{0}>, message: <{1}>.", validateResult, testMessage);
            }
            return validateResult;

        }

        #endregion
    }


}
