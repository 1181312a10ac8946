// Stand-in for ArrayToExcel (not served here): ToExcel hands the work to MiniExcel.
using System.Collections.Generic;
using System.IO;
using MiniExcelLibs;

namespace ArrayToExcel
{
    public static class ExcelExtensions
    {
        /// <summary>
        /// The bytes of an .xlsx with a header row of the property names and a row per item.
        /// </summary>
        public static byte[] ToExcel<T>(this IEnumerable<T> items)
        {
            using (var stream = new MemoryStream())
            {
                stream.SaveAs(items);
                return stream.ToArray();
            }
        }
    }
}
