/*
 * One row of the file list: the file's name, path and extension, its processing status, its word,
 * line, page and character counts, and a priced amount. The statistics dialog sums these per-file
 * values.
 */
namespace ObsaTra.Models
{
    public class FileDetail
    {
        public string SrNo { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string FileExtension { get; set; }
        public string Status { get; set; }
        public int Count { get; set; }
        public int LineCount { get; set; }
        public int PageCount { get; set; }
        /// <summary>
        /// The full length; CharCount is the count without spaces.
        /// </summary>
        public int CharsCount { get; set; }
        public int CharCount { get; set; }
        public double Amount { get; set; }
    }
}
