// Stand-in for Code7248.word_reader (never on NuGet): the text of a Word file. .docx, .docm, .dotx
// and .dotm are read from their main document part; .doc and .dot through the piece table of the
// Word 97 binary format (MS-DOC), with OpenMcdf for the compound file.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using OpenMcdf;

namespace Code7248.word_reader
{
    public class TextExtractor
    {
        /// <summary>
        /// The message ReadFileContent takes for a protected file: a .docx that is not a zip
        /// archive (an encrypted one is a compound file) or a .doc whose FIB says encrypted.
        /// </summary>
        private const string Protected = "Cannot find central directory";

        private readonly string filePath;

        public TextExtractor(string filePath)
        {
            this.filePath = filePath;
        }

        /// <summary>
        /// Each paragraph ends in "\r\n"; tabs stay tabs.
        /// </summary>
        public string ExtractText()
        {
            string ext = Path.GetExtension(this.filePath).ToLowerInvariant();
            if (ext == ".doc" || ext == ".dot")
            {
                return this.ExtractBinaryText();
            }
            return this.ExtractOpenXmlText();
        }

        private string ExtractOpenXmlText()
        {
            ZipArchive archive;
            try
            {
                archive = ZipFile.OpenRead(this.filePath);
            }
            catch (InvalidDataException)
            {
                throw new InvalidDataException(Protected);
            }
            using (archive)
            {
                var part = archive.GetEntry("word/document.xml");
                if (part == null)
                {
                    throw new InvalidDataException("The file has no main document part.");
                }
                XDocument doc;
                using (var stream = part.Open())
                {
                    doc = XDocument.Load(stream);
                }
                XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
                var text = new StringBuilder();
                foreach (var paragraph in doc.Descendants(w + "p"))
                {
                    // A paragraph nested in this one (a text box) is read on its own turn.
                    foreach (var item in paragraph.Descendants().Where(e => e.Ancestors(w + "p").First() == paragraph))
                    {
                        if (item.Name == w + "t")
                        {
                            text.Append(item.Value);
                        }
                        else if (item.Name == w + "tab")
                        {
                            text.Append('\t');
                        }
                    }
                    text.Append("\r\n");
                }
                return text.ToString();
            }
        }

        private string ExtractBinaryText()
        {
            using (var root = RootStorage.OpenRead(this.filePath))
            {
                byte[] wordDocument = ReadAll(root.OpenStream("WordDocument"));
                // FibBase: wIdent 0xA5EC, then the flags word at 0x0A with fEncrypted (0x0100)
                // and fWhichTblStm (0x0200).
                if (BitConverter.ToUInt16(wordDocument, 0) != 0xA5EC)
                {
                    throw new InvalidDataException("The WordDocument stream has no Word 97 file information block.");
                }
                ushort flags = BitConverter.ToUInt16(wordDocument, 0x0A);
                if ((flags & 0x0100) != 0)
                {
                    throw new InvalidDataException(Protected);
                }
                byte[] table = ReadAll(root.OpenStream((flags & 0x0200) != 0 ? "1Table" : "0Table"));

                // After the 32-byte FibBase come csw, fibRgW (csw words), cslw, fibRgLw (cslw
                // longs, ccpText at 12), cbRgFcLcb and fibRgFcLcb, where fcClx/lcbClx is pair 33.
                int rgW = 32 + 2;
                int rgLw = rgW + BitConverter.ToUInt16(wordDocument, 32) * 2 + 2;
                int ccpText = BitConverter.ToInt32(wordDocument, rgLw + 12);
                int rgFcLcb = rgLw + BitConverter.ToUInt16(wordDocument, rgLw - 2) * 4 + 2;
                int fcClx = BitConverter.ToInt32(wordDocument, rgFcLcb + 33 * 8);
                int lcbClx = BitConverter.ToInt32(wordDocument, rgFcLcb + 33 * 8 + 4);

                // The Clx: Prc entries (clxt 1) to skip, then the Pcdt (clxt 2) with its PlcPcd.
                int pos = fcClx;
                while (table[pos] == 0x01)
                {
                    pos += 3 + BitConverter.ToInt16(table, pos + 1);
                }
                if (table[pos] != 0x02 || pos >= fcClx + lcbClx)
                {
                    throw new InvalidDataException("The piece table is missing.");
                }
                int lcb = BitConverter.ToInt32(table, pos + 1);
                int plc = pos + 5;
                int pieces = (lcb - 4) / 12;
                var text = new StringBuilder();
                for (int i = 0; i < pieces && text.Length < ccpText; i++)
                {
                    int cpStart = BitConverter.ToInt32(table, plc + i * 4);
                    int cpEnd = BitConverter.ToInt32(table, plc + (i + 1) * 4);
                    int count = Math.Min(cpEnd - cpStart, ccpText - text.Length);
                    // Pcd: 2 bytes, then FcCompressed (fc in bits 0-29, fCompressed in bit 30).
                    uint fc = BitConverter.ToUInt32(table, plc + (pieces + 1) * 4 + i * 8 + 2);
                    if ((fc & 0x40000000) != 0)
                    {
                        text.Append(Encoding.GetEncoding(1252).GetString(wordDocument, (int)(fc & 0x3FFFFFFF) / 2, count));
                    }
                    else
                    {
                        text.Append(Encoding.Unicode.GetString(wordDocument, (int)fc, count * 2));
                    }
                }
                return text.Replace("\r", "\r\n").ToString();
            }
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (stream)
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }
    }
}
