/*
 * Fills the About window with the app name, the running assembly's version and a website link
 * built from the saved ProfileUrl setting. The link opens through the shell, and closing the
 * window by any route re-enables the main window.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;

namespace ObsaTra.Dialogs
{
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
            this.lblAppName.Text = AppsVariables.App_Name;
            this.lblVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
            // new Uri throws if the saved ProfileUrl is empty or not an absolute URI, and the
            // dialog then fails to open.
            this.lnkWebsite.NavigateUri = new Uri(Properties.Settings.Default.ProfileUrl);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// AppAbout disables the main window while this is shown.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.MainWindow.IsEnabled = true;
        }
    }
}
