/*
 * Totals MainWindow.FileList once, when the window is constructed, and shows the results with
 * thousands separators. The window does not refresh if the list changes while it is open.
 */
using System.Linq;
using System.Windows;

namespace ObsaTra.Dialogs
{
    /// <summary>
    /// The summary of MainWindow.FileList, priced at the saved unit, rate and symbol.
    /// </summary>
    public partial class FileStatsDialog : Window
    {
        public FileStatsDialog()
        {
            InitializeComponent();
            var files = MainWindow.FileList;
            var settings = Properties.Settings.Default;
            this.lblFiles.Text = files.Count.ToString("N0");
            // Only the exact status "Completed.", full stop included, counts here, while the next
            // line counts any status containing "Error". A file can therefore fall in neither
            // count.
            this.lblCompleted.Text = files.Count(F => F.Status.Equals("Completed.")).ToString("N0");
            this.lblErrors.Text = files.Count(F => F.Status.Contains("Error")).ToString("N0");
            // These int sums are checked, so a total above int.MaxValue throws OverflowException
            // instead of wrapping.
            this.lblWords.Text = files.Sum(F => F.Count).ToString("N0");
            this.lblLines.Text = files.Sum(F => F.LineCount).ToString("N0");
            this.lblPages.Text = files.Sum(F => F.PageCount).ToString("N0");
            this.lblChars.Text = files.Sum(F => F.CharsCount).ToString("N0");
            this.lblChar.Text = files.Sum(F => F.CharCount).ToString("N0");
            this.lblUnit.Text = settings.DefaultUnit;
            this.lblRate.Text = settings.CurrencySymbol + " " + settings.UnitRate.ToString("N2");
            // The amount is the sum of each file's stored Amount, not the units times the shown
            // rate. With symbol "$" and amounts 1.5 and 2.25, it shows "$ 3.75".
            this.lblAmount.Text = settings.CurrencySymbol + " " + files.Sum(F => F.Amount).ToString("N2");
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
