/*
 * Drives IsLicenseMain and the activation dialog as a host would, with the stored keys cleared
 * before and after each test. ClosingDialogs closes each dialog that CheckLicense shows,
 * optionally after clicking its buttons. The tests check the returned state, the answers shown,
 * the keys left stored and the update check's log message.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using log4net.Appender;
using log4net.Config;
using Lorvinor.IsLicense;
using Xunit;

namespace Tests
{
    /// <summary>The licence plug-in as the host calls it; the stored keys are shared, so these run one by one.</summary>
    public class IsLicenseTests : IDisposable
    {
        const string MadeUpKey = "MADE-UP-ACTIVATION-KEY-0042";

        /// <summary>
        /// Deleting the keys in both the constructor and Dispose leaves none for the next test,
        /// however this one ends.
        /// </summary>
        public IsLicenseTests() { new LicenseValidator().DeleteKeys(); }

        public void Dispose() { new LicenseValidator().DeleteKeys(); }

        /// <summary>Runs call and closes each activation dialog it shows, after onShown; returns how many it showed.</summary>
        static int ClosingDialogs(Action call, Action<Form> onShown = null)
        {
            var shown = 0;
            // Idle is raised only while a message loop runs on this thread, as one does inside a
            // modal dialog, so the handler finds the dialog once it is up.
            EventHandler idle = (sender, e) =>
            {
                var form = Application.OpenForms.OfType<LicenseActivationFrm>().FirstOrDefault();
                // Tag marks a dialog that has already been handled, so a later Idle before it
                // closes neither counts it nor closes it again.
                if (form == null || form.Tag != null) return;
                form.Tag = shown++;
                onShown?.Invoke(form);
                form.Close();
            };
            Application.Idle += idle;
            // The handler is removed even when call throws, so it cannot close dialogs in later
            // tests.
            try { call(); }
            finally { Application.Idle -= idle; }
            return shown;
        }

        [Fact]
        public void CheckLicenseShowsTheDialogAndIsNotValidWithNothingOrAMadeUpKeyStored()
        {
            var license = new IsLicenseMain();
            // Starting from Valid proves that CheckLicense set NotValid itself.
            var state = LicenseState.Valid;
            Assert.Equal(1, ClosingDialogs(() => state = license.CheckLicense()));
            Assert.Equal(LicenseState.NotValid, state);

            // QlmLicense.ValidateLicense accepts no key, so stored made-up keys still give
            // NotValid.
            new LicenseValidator().QlmLicense.StoreKeys(MadeUpKey, "MADE-UP-COMPUTER-KEY");
            Assert.Equal(1, ClosingDialogs(() => state = license.CheckLicense()));
            Assert.Equal(LicenseState.NotValid, state);
            Assert.Equal(Environment.MachineName, license.YourMachineName);

            // The server refuses the release, so the key stays.
            Assert.Contains("refused", license.ReleaseLicenseKey());
            // After the refused release, both stored keys can still be read through IsLicenseMain.
            Assert.Equal(MadeUpKey, license.YourActivationKey);
            Assert.Equal("MADE-UP-COMPUTER-KEY", license.YourComputerKey);
        }

        [Fact]
        public void DialogButtonsShowTheRefusalAndStoreNothing()
        {
            var answers = new string[2];
            ClosingDialogs(() => new IsLicenseMain().CheckLicense(), form =>
            {
                form.Controls["activationKeyBox"].Text = MadeUpKey;
                ((Button)form.Controls["trialButton"]).PerformClick();
                answers[0] = form.Controls["answerLabel"].Text;
                ((Button)form.Controls["activateButton"]).PerformClick();
                answers[1] = form.Controls["answerLabel"].Text;
            });
            Assert.Contains("refused the trial key request", answers[0]);
            Assert.Contains("refused the activation request", answers[1]);
            // The activation answer carries no computerKey attribute, so ActivateButton_Click
            // skips StoreKeys and a new IsLicenseMain reads an empty key.
            Assert.Equal(string.Empty, new IsLicenseMain().YourActivationKey);
        }

        [Fact]
        public void UpdateCheckFindsNoVersionAndRaisesNoEvent()
        {
            var log = new MemoryAppender();
            // Routes log4net events to the memory appender so that the test can read the update
            // check's message.
            BasicConfigurator.Configure(log);
            var license = new IsLicenseMain();
            var raised = false;
            license.NewVersionDetected += (sender, args) => raised = true;
            license.CheckForUpdates();
            var watch = Stopwatch.StartNew();
            // The message may be logged after CheckForUpdates returns, so the test polls every 50
            // ms for up to 10 seconds.
            while (!log.GetEvents().Any(e => e.RenderedMessage == "No updates found.") && watch.ElapsedMilliseconds < 10000)
                Thread.Sleep(50);
            Assert.Contains(log.GetEvents(), e => e.RenderedMessage == "No updates found.");
            // The test expects no NewVersionDetected event when GetLatestVersion names no version.
            Assert.False(raised);
        }
    }
}
