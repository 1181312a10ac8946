using System;
using System.Threading.Tasks;
using System.Windows;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Shown modeless with the main window disabled. The licence server, asked by AppAllowed,
    /// decides what the e-mail and password are worth.
    /// </summary>
    public partial class LoginDialog : Window
    {
        private readonly MainWindow main;
        private bool signedIn;

        public LoginDialog(MainWindow main)
        {
            InitializeComponent();
            this.main = main;
            this.txtEmail.Text = Properties.Settings.Default.UserEmail;
        }

        private async void btnSignIn_Click(object sender, RoutedEventArgs e)
        {
            string email = this.txtEmail.Text.Trim();
            if (email.Length == 0 || this.txtPassword.Password.Length == 0)
            {
                Fun.Alert("Sign In ...", "Please enter your e-mail and password.", "OK").ShowDialog();
                return;
            }
            // The name given at sign-up stays while its e-mail signs in.
            if (Properties.Settings.Default.UserRegistered != 1 || !email.Equals(Properties.Settings.Default.UserEmail, StringComparison.OrdinalIgnoreCase))
            {
                Properties.Settings.Default.UserName = email;
            }
            Properties.Settings.Default.UserEmail = email;
            Properties.Settings.Default.Password = this.txtPassword.Password;
            await this.SignIn();
        }

        private async void btnGuestLogin_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.UserName = "Guest";
            await this.SignIn();
        }

        private async Task SignIn()
        {
            Properties.Settings.Default.Save();
            this.signedIn = true;
            this.main.IsEnabled = true;
            this.Close();
            await this.main.AppAllowed();
        }

        /// <summary>
        /// Closed without signing in, the main window would stay disabled, so the app shuts down.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (!this.signedIn)
            {
                Application.Current.Shutdown();
            }
        }
    }
}
