using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// AppContact collapses two of the tabs; the one left is selected on load. Send opens the
    /// user's mail program.
    /// </summary>
    public partial class ContactDialog : Window
    {
        public ContactDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.tabsContact.SelectedItem = this.tabsContact.Items.Cast<TabItem>().First(t => t.Visibility == Visibility.Visible);
        }

        /// <summary>
        /// Each tab holds a subject box, then the message box.
        /// </summary>
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            var boxes = ((Panel)((Button)sender).Parent).Children.OfType<TextBox>().ToList();
            if (boxes[1].Text.Trim().Length == 0)
            {
                Fun.Alert("Contact Support ...", "Please write your message.", "OK").ShowDialog();
                return;
            }
            System.Diagnostics.Process.Start("mailto:support@wordcounter.example?subject=" + Uri.EscapeDataString(boxes[0].Text) + "&body=" + Uri.EscapeDataString(boxes[1].Text));
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.MainWindow.IsEnabled = true;
        }
    }
}
