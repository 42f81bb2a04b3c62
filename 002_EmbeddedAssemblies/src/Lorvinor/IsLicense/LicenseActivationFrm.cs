/*
 * A Windows Forms dialog that sends a trial-key request, or an activation of the typed key, to the
 * licensing library with IsLicenseMain's web service URL and this computer's name, then shows the
 * text of the XML answer's root element. Keys are stored only when an activation answer carries a
 * computerKey attribute, and they go through the QlmLicense owned by the dialog's own validator.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Lorvinor.IsLicense
{
    /// <summary>
    /// Activation dialog: "Get a Free Trial License Key Now" and "Activate License", each asking
    /// the licence server and showing its answer.
    /// </summary>
    public class LicenseActivationFrm : Form
    {
        private readonly LicenseValidator validator = new LicenseValidator();
        /// <summary>
        /// The controls carry Name values so that callers can find them by key in Controls, as the
        /// tests do.
        /// </summary>
        private readonly TextBox activationKeyBox = new TextBox { Name = "activationKeyBox", Location = new Point(12, 12), Width = 360 };
        private readonly Button trialButton = new Button { Name = "trialButton", Text = "Get a Free Trial License Key Now", Location = new Point(12, 44), Width = 220 };
        private readonly Button activateButton = new Button { Name = "activateButton", Text = "Activate License", Location = new Point(242, 44), Width = 130 };
        private readonly Label answerLabel = new Label { Name = "answerLabel", Location = new Point(12, 80), Size = new Size(360, 60) };

        public LicenseActivationFrm()
        {
            Text = "License Activation";
            ClientSize = new Size(384, 152);
            trialButton.Click += TrialButton_Click;
            activateButton.Click += ActivateButton_Click;
            Controls.AddRange(new Control[] { activationKeyBox, trialButton, activateButton, answerLabel });
        }

        private void TrialButton_Click(object sender, EventArgs e)
        {
            string response = null;
            // The response starts as null and the call fills it. Root.Value joins all text inside
            // the root element, so an error answer shows as its message.
            validator.QlmLicense.RequestTrialKey(IsLicenseMain.QlmWebServiceUrl, Environment.MachineName, ref response);
            answerLabel.Text = XDocument.Parse(response).Root.Value;
        }

        /// <summary>
        /// An accepted activation answers with the computer key, and both keys are stored.
        /// </summary>
        private void ActivateButton_Click(object sender, EventArgs e)
        {
            string response = null;
            validator.QlmLicense.ActivateLicense(IsLicenseMain.QlmWebServiceUrl, activationKeyBox.Text, Environment.MachineName, ref response);
            XElement answer = XDocument.Parse(response).Root;
            // The explicit string cast gives null when the attribute is missing, and the check
            // below treats that the same as an empty key.
            string computerKey = (string)answer.Attribute("computerKey");
            if (!string.IsNullOrEmpty(computerKey))
            {
                validator.QlmLicense.StoreKeys(activationKeyBox.Text, computerKey);
            }
            answerLabel.Text = answer.Value;
        }
    }
}
