// Stand-in for LINQtoCSV (LinqToCsv, not served here): CsvContext.Write hands the work to CsvHelper.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CsvHelper;

namespace LINQtoCSV
{
    public class CsvFileDescription
    {
    }

    public class CsvContext
    {
        /// <summary>
        /// Writes a header line of the property names, then a line per item, comma separated and
        /// quoted where needed.
        /// </summary>
        public void Write<T>(IEnumerable<T> values, string fileName, CsvFileDescription fileDescription)
        {
            using (var writer = new StreamWriter(fileName))
            using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
            {
                csv.WriteRecords(values);
            }
        }
    }
}
