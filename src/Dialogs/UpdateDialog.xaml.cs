/*
 * Shows the installed assembly version beside the notice held in AppsVariables.Update_Message,
 * with a fallback line when that is null or empty. Its button opens the saved SupportUrl, and
 * closing the window re-enables the main window.
 */
using System;
using System.Reflection;
using System.Windows;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// The running version and the licence server's last update notice.
    /// </summary>
    public partial class UpdateDialog : Window
    {
        public UpdateDialog()
        {
            InitializeComponent();
            this.lblVersion.Text = "Installed version : " + Assembly.GetExecutingAssembly().GetName().Version;
            this.lblUpdate.Text = string.IsNullOrEmpty(AppsVariables.Update_Message) ? "There is no update notice." : AppsVariables.Update_Message;
        }

        private void btnSupport_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(Properties.Settings.Default.SupportUrl);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.MainWindow.IsEnabled = true;
        }
    }
}
