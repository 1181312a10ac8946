/*
 * Shows either the saved licence details, when the settings say the app is registered, or a key
 * entry panel that posts the key to the licence server's register path. A registered reply is
 * saved to the settings and sets DialogResult to true. Any other reply shows its title in an alert
 * and leaves the dialog open for another try. Closing the dialog by any route re-enables the main
 * window it was given.
 */
using System;
using System.Windows;
using ObsaTra.Models;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Shows the licence of a registered app; otherwise asks the licence server to register a key.
    /// </summary>
    public partial class RegistrationDialog : Window
    {
        private readonly MainWindow main;

        public RegistrationDialog(MainWindow main)
        {
            InitializeComponent();
            this.main = main;
            var settings = Properties.Settings.Default;
            if (settings.Registered)
            {
                this.Title = "License Info";
                this.lblLicense.Text = string.Join(Environment.NewLine,
                    "User : " + settings.UserName,
                    "E-mail : " + settings.UserEmail,
                    "Key : " + settings.KeyId,
                    "Variant : " + settings.AppVariant,
                    "Status : " + settings.LicenseStatus);
                this.lblLicense.Visibility = Visibility.Visible;
                this.panelRegister.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Posts what AppVerification posts, with the key, and keeps a registered reply the way
        /// AppVerification does.
        /// </summary>
        private async void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            string key = this.txtLicenseKey.Text.Trim();
            if (key.Length == 0)
            {
                Fun.Alert("Register App ...", "Please enter your licence key.", "OK").ShowDialog();
                return;
            }
            var settings = Properties.Settings.Default;
            // When no MachineId is saved, a SHA-256 id of this machine and the app code is
            // computed for this request only; it is not stored in the settings here.
            var body = new Json
            {
                Password = settings.Password,
                AppId = AppsVariables.App_Id,
                AppCode = AppsVariables.App_Code,
                AppName = AppsVariables.App_Name,
                MachineId = string.IsNullOrEmpty(settings.MachineId) ? HardwareInfo.GenerateUID(AppsVariables.App_Code) : settings.MachineId,
                AppRelease = AppsVariables.App_Revision,
                Email = settings.UserEmail,
                LicenseKey = key
            };
            // PostRequest does not throw on network or HTTP failures. It returns a title starting
            // with "Error" and a null LicenseInfo, which the check below turns into an alert.
            var resp = await LicenseClient.PostRequest(body, AppsVariables.ApiBase + "register", settings.ApiServer);
            if (resp.LicenseInfo == null || !resp.LicenseInfo.Registered)
            {
                Fun.Alert("Register App ...", resp.title, "OK").ShowDialog();
                return;
            }
            // Both Registered and AppRegistered are set, so code that reads either flag sees the
            // app as registered.
            settings.LicenseStatus = resp.LicenseInfo.LicenseStatus;
            settings.Registered = true;
            settings.AppRegistered = 1;
            settings.AppVariant = resp.LicenseInfo.AppVariant;
            settings.KeyId = resp.LicenseInfo.KeyId;
            settings.Save();
            this.DialogResult = true;
        }

        /// <summary>
        /// AuthenticateApp shows the licence modeless with the main window disabled.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.main.IsEnabled = true;
        }
    }
}
