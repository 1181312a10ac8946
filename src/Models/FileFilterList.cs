namespace ObsaTra.Models
{
    /// <summary>
    /// One extension in the filter dialog: whether it is kept, the extension and how many files
    /// have it.
    /// </summary>
    public class FileFilterList
    {
        public FileFilterList(bool isChecked, string text, int counter)
        {
            this.Checked = isChecked;
            this.Text = text;
            this.Counter = counter;
        }

        public bool Checked { get; set; }
        public string Text { get; set; }
        public int Counter { get; set; }
    }
}
