using System.Windows;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Made by Fun.Alert. "NO" (IsCancel) and the title bar close it with false.
    /// </summary>
    public partial class AlertDialog : Window
    {
        public AlertDialog()
        {
            InitializeComponent();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
