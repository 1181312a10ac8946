using System.Windows;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// Ticks the extensions of MainWindow.FileExtensions to keep. OpenFileFilterDialog reads
    /// FileFilterApplied and does the filtering.
    /// </summary>
    public partial class FileFilterDialog : Window
    {
        public FileFilterDialog()
        {
            InitializeComponent();
            this.lstExtensions.ItemsSource = MainWindow.FileExtensions;
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.FileFilterApplied = true;
            this.DialogResult = true;
        }

        private void btnShowAll_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.FileFilterApplied = false;
            this.DialogResult = true;
        }
    }
}
