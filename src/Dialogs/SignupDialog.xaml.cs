/*
 * Checks that name, e-mail and password are filled in and, if they pass, saves them to the user
 * settings with UserRegistered set to 1, then sets DialogResult to true. A failed check shows an
 * alert and keeps the dialog open for correction.
 */
using System.Windows;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Signs the user up on this machine: the details are kept in the settings, and no server is
    /// asked.
    /// </summary>
    public partial class SignupDialog : Window
    {
        public SignupDialog(MainWindow main)
        {
            InitializeComponent();
        }

        private void btnSignup_Click(object sender, RoutedEventArgs e)
        {
            string name = this.txtName.Text.Trim();
            string email = this.txtEmail.Text.Trim();
            if (name.Length == 0 || email.Length == 0 || this.txtPassword.Password.Length == 0)
            {
                Fun.Alert("Sign Up ...", "Please enter your name, e-mail and password.", "OK").ShowDialog();
                return;
            }
            // The only e-mail check is the presence of an "@", so "a@" passes while text without
            // one is refused.
            if (!email.Contains("@"))
            {
                Fun.Alert("Sign Up ...", "Please enter a valid e-mail.", "OK").ShowDialog();
                return;
            }
            Properties.Settings.Default.UserName = name;
            Properties.Settings.Default.UserEmail = email;
            Properties.Settings.Default.Password = this.txtPassword.Password;
            Properties.Settings.Default.UserRegistered = 1;
            Properties.Settings.Default.Save();
            this.DialogResult = true;
        }
    }
}
