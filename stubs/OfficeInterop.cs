// Stand-in for Microsoft.Office.Interop.Word and Microsoft.Office.Interop.Excel. Word and Excel are
// host programs these machines lack: Open throws a COMException saying so, and nothing is opened or
// made up.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat
    {
        wdFormatDOSText = 4
    }

    public class Application
    {
        public Documents Documents { get; } = new Documents();

        /// <summary>
        /// This stub does nothing here, while Word's Quit closes the Word application.
        /// </summary>
        public void Quit(object SaveChanges, object OriginalFormat, object RouteDocument)
        {
        }
    }

    public class Documents
    {
        public Document Open(object FileName, object ConfirmConversions = null, object ReadOnly = null, object AddToRecentFiles = null, object PasswordDocument = null)
        {
            throw new COMException("Microsoft Word is not installed on this machine.");
        }
    }

    public class Document
    {
        private Document()
        {
        }

        public void SaveAs(object FileName, object FileFormat)
        {
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
        }
    }
}

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat
    {
        xlOpenXMLWorkbook = 51
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    public class Application
    {
        public bool DisplayAlerts { get; set; }

        public Workbooks Workbooks { get; } = new Workbooks();

        /// <summary>
        /// This stub does nothing here, while Excel's Quit ends the Excel instance.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(object Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            throw new COMException("Microsoft Excel is not installed on this machine.");
        }
    }

    public class Workbook
    {
        private Workbook()
        {
        }

        public string Password { get; set; }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
        }

        public void Close()
        {
        }
    }
}
