using System.Windows;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Shows a run's progress. It has no title bar, since MainWindow keeps using it until
    /// HideProgressBar closes it; the title is shown inside.
    /// </summary>
    public partial class ProgressDialog : Window
    {
        public ProgressDialog()
        {
            InitializeComponent();
        }

        private void btnProg_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }
    }
}
