/*
 * Builds the info-tip text for a .dwg file by reading the file's first bytes directly.
 * OnGetInfoTip opens the file named by the inherited Filename and maps the six-character tag at
 * offset 0 to a format label. For three tags it follows a 4-byte pointer stored at byte 32 to a
 * section whose first length-prefixed UTF-16 string becomes the title. It then appends size and
 * last-write time, with FormatSize and ConvByteArrayToStr as helpers. An exception ends the
 * parsing with one error line, and the stream is closed in the finally block whenever it was
 * opened.
 */
using System;
using System.Runtime.InteropServices;
using AlviRio.ShellExtensions;
using Microsoft.VisualBasic;

namespace AlviRio.DWG.ShellExtensions
{
    /// <summary>
    /// The ComClass GUIDs, the Guid attribute and the constants below hold the same three values,
    /// so all of them must change together. With ClassInterfaceType.None, no automatic class
    /// interface is generated, and _DwgInfoTip is the interface the class declares for COM.
    /// </summary>
    [ComClass("D3F8C6C1-DA11-4b10-A83B-E3F3AEBBBB39", "030CD7D4-CF33-4db2-B1A8-BBBB920A0DFA", "D2FDA2A2-F141-4abb-9396-BBEA9AFC35EF")]
    [ExtensionFileTypes(".dwg")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("D3F8C6C1-DA11-4b10-A83B-E3F3AEBBBB39")]
    public class DwgInfoTip : InfoTipHandlerBase, DwgInfoTip._DwgInfoTip
    {
        #region COM Registration

        // These GUIDs must match the ComClass attribute values for each class in this assembly.
        // They are used to register these classes as COM components when this assembly is registered.

        public const string ClassId = "D3F8C6C1-DA11-4b10-A83B-E3F3AEBBBB39";
        public const string InterfaceId = "030CD7D4-CF33-4db2-B1A8-BBBB920A0DFA";
        public const string EventsId = "D2FDA2A2-F141-4abb-9396-BBEA9AFC35EF";

        /// <summary>
        /// DispId 1 fixes the dispatch number of OnGetInfoTip, so late-bound callers reach it by
        /// number rather than by name.
        /// </summary>
        [Guid(InterfaceId)]
        [ComVisible(true)]
        public interface _DwgInfoTip
        {
            [DispId(1)]
            string OnGetInfoTip(QueryInfoFlags Flags);
        }

        #endregion

        #region Available Methods

        // The OnGetInfoTip method returns a string containing the complete info tip text.

        public override string OnGetInfoTip(QueryInfoFlags Flags)
        {
            // Declared outside the try so the finally block can close it. If the constructor
            // throws, fs stays null, and the Close call in finally throws an exception that its
            // own empty catch swallows.
            System.IO.FileStream fs = null;
            // This flag decides whether the header section is parsed at all. Only the 2013, 2010
            // and 2007 cases set it to true, and the default case leaves it false.
            bool bIsMainStream = false;
            var sb = new System.Text.StringBuilder();

            try
            {
                // FileShare.ReadWrite lets the open succeed even while another process has the
                // drawing open for reading or writing.
                fs = new System.IO.FileStream(Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                var byHeader = new byte[6];

                // The return value is ignored. For a file shorter than 6 bytes, the unread slots
                // stay zero, so the tag matches no case and falls to the default label.
                fs.Read(byHeader, 0, 6); // File Header, should be AC10xx  (6 bytes, char)
                // Each byte becomes one char. For example, the bytes 0x41 0x43 0x31 0x30 0x32 0x37
                // give "AC1027", which selects the 2013 label below.
                string strHeader = new string(new[] { Strings.Chr(byHeader[0]), Strings.Chr(byHeader[1]), Strings.Chr(byHeader[2]), Strings.Chr(byHeader[3]), Strings.Chr(byHeader[4]), Strings.Chr(byHeader[5]) });
                string strVersionFormat;
                switch (strHeader)
                {
                    case "AC1027":
                        strVersionFormat = "DWG 2013 file format";
                        bIsMainStream = true;
                        break;
                    case "AC1024":
                        strVersionFormat = "DWG 2010 file format";
                        bIsMainStream = true;
                        break;
                    case "AC701a":
                    case "AC1021":
                        strVersionFormat = "DWG 2007 file format";
                        bIsMainStream = true;
                        break;
                    case "AC401h":
                    case "AC402b":
                    case "AC1016":
                    case "AC1018":
                        strVersionFormat = "DWG 2004 file format";
                        bIsMainStream = false;
                        break;
                    case "AC1015":
                        strVersionFormat = "DWG 2000 file format";
                        bIsMainStream = false;
                        break;
                    case "AC1013":
                    case "AC1014":
                        strVersionFormat = "DWG 14 file format";
                        bIsMainStream = false;
                        break;
                    case "AC1010":
                    case "AC1011":
                    case "AC1012":
                        strVersionFormat = "DWG 13 file format";
                        bIsMainStream = false;
                        break;
                    case "AC1007":
                    case "AC1008":
                    case "AC1009":
                        strVersionFormat = "DWG 11/12 file format";
                        bIsMainStream = false;
                        break;
                    case "AC1005":
                    case "AC1006":
                        strVersionFormat = "DWG 10 file format";
                        bIsMainStream = false;
                        break;
                    case "AC1004":
                        strVersionFormat = "DWG 9 file format";
                        bIsMainStream = false;
                        break;
                    case "AC1003":
                        strVersionFormat = "DWG 2.6 file format";
                        bIsMainStream = false;
                        break;
                    case "AC1001":
                    case "AC1002":
                        strVersionFormat = "DWG 2.5 file format";
                        bIsMainStream = false;
                        break;
                    // An unrecognised tag still yields a label, and because bIsMainStream keeps
                    // its false initializer, only the size and date lines follow.
                    default:
                        strVersionFormat = "Unknown file format";
                        break;
                }
                if (!string.IsNullOrEmpty(strVersionFormat))
                {
                    sb.AppendLine(strVersionFormat);
                }

                if (bIsMainStream)
                {
                    var sHeaderOffset = new byte[4];
                    string strHeaderOffset;
                    int nSectionOffset;
                    // Byte 32 holds a little-endian 32-bit offset to the header section.
                    fs.Seek(32L, System.IO.SeekOrigin.Begin);
                    fs.Read(sHeaderOffset, 0, 4);
                    // The hex digits are concatenated from the last byte to the first, which reads
                    // the value as little-endian. For example, the bytes 34 12 00 00 give
                    // "00001234", which is 0x1234 = 4660.
                    strHeaderOffset = sHeaderOffset[3].ToString("x2") + sHeaderOffset[2].ToString("x2") + sHeaderOffset[1].ToString("x2") + sHeaderOffset[0].ToString("x2");
                    // If the high byte is 0x80 or more, the 8-digit hex string converts to a
                    // negative int. Seeking there then throws, and the catch block adds the error
                    // line.
                    nSectionOffset = Convert.ToInt32(strHeaderOffset, 16); // This is the *REAL* start of the header section
                    fs.Seek(nSectionOffset, System.IO.SeekOrigin.Begin);
                    fs.Read(sHeaderOffset, 0, 2);
                    // The first 2 bytes at the section start are a little-endian character count.
                    // For example, 05 00 gives "0005", which is 5 characters and 10 bytes.
                    nSectionOffset = Convert.ToInt32(sHeaderOffset[1].ToString("x2") + sHeaderOffset[0].ToString("x2"), 16);
                    // Length is count * 2 bytes. A count of zero gives an empty array, and the
                    // title then comes back empty and is not shown.
                    byte[] sHeader = new byte[nSectionOffset * 2]; // header text
                    // Near the end of the file, Read can return fewer bytes than requested. The
                    // untouched tail stays zero, and ConvByteArrayToStr drops those zero
                    // characters.
                    fs.Read(sHeader, 0, nSectionOffset * 2);
                    string strTitle = ConvByteArrayToStr(sHeader);

                    // Only a non-empty title adds a line, so a zero count or an all-zero string
                    // adds nothing.
                    if (!string.IsNullOrEmpty(strTitle))
                    {
                        sb.AppendLine("Title: " + strTitle);
                    }
                    bool bIsRegistered = false;
                    if (!bIsRegistered)
                    {
                        sb.AppendLine("Freeware from FENROTOR World");
                        sb.AppendLine("The full version is showing all properties");
                    }
                    if (bIsRegistered)
                    {
                        fs.Read(sHeaderOffset, 0, 2);
                        nSectionOffset = Convert.ToInt32(sHeaderOffset[1].ToString("x2") + sHeaderOffset[0].ToString("x2"), 16);
                        sHeader = new byte[nSectionOffset * 2 - 1 + 1];  // header text
                        fs.Read(sHeader, 0, nSectionOffset * 2);
                        string strSubject = ConvByteArrayToStr(sHeader);
                        if ((strSubject ?? "") != "")
                        {
                            sb.AppendLine("Subject: " + strSubject);
                        }
                        fs.Read(sHeaderOffset, 0, 2);
                        nSectionOffset = Convert.ToInt32(sHeaderOffset[1].ToString("x2") + sHeaderOffset[0].ToString("x2"), 16);
                        sHeader = new byte[nSectionOffset * 2 - 1 + 1];  // header text
                        fs.Read(sHeader, 0, nSectionOffset * 2);
                        string strAuthor = ConvByteArrayToStr(sHeader);
                        if ((strAuthor ?? "") != "")
                        {
                            sb.AppendLine("Author: " + strAuthor);
                        }
                        fs.Read(sHeaderOffset, 0, 2);
                        nSectionOffset = Convert.ToInt32(sHeaderOffset[1].ToString("x2") + sHeaderOffset[0].ToString("x2"), 16);
                        sHeader = new byte[nSectionOffset * 2 - 1 + 1];  // header text
                        fs.Read(sHeader, 0, nSectionOffset * 2);
                        string strKeywords = ConvByteArrayToStr(sHeader);
                        if ((strKeywords ?? "") != "")
                        {
                            sb.AppendLine("Keywords: " + strKeywords);
                        }
                        fs.Read(sHeaderOffset, 0, 2);
                        nSectionOffset = Convert.ToInt32(sHeaderOffset[1].ToString("x2") + sHeaderOffset[0].ToString("x2"), 16);
                        sHeader = new byte[nSectionOffset * 2 - 1 + 1];  // header text
                        fs.Read(sHeader, 0, nSectionOffset * 2);
                        string strComments = ConvByteArrayToStr(sHeader);
                        if ((strComments ?? "") != "")
                        {
                            sb.AppendLine("Comments: " + strComments);
                        }
                        fs.Read(sHeaderOffset, 0, 2);
                        nSectionOffset = Convert.ToInt32(sHeaderOffset[1].ToString("x2") + sHeaderOffset[0].ToString("x2"), 16);
                        sHeader = new byte[nSectionOffset * 2 - 1 + 1];  // header text
                        fs.Read(sHeader, 0, nSectionOffset * 2);
                        string strLastSavedBy = ConvByteArrayToStr(sHeader);
                        if ((strLastSavedBy ?? "") != "")
                        {
                            sb.AppendLine("Last saved by: " + strLastSavedBy);
                        }
                        fs.Read(sHeaderOffset, 0, 2);
                        nSectionOffset = Convert.ToInt32(sHeaderOffset[1].ToString("x2") + sHeaderOffset[0].ToString("x2"), 16);
                        sHeader = new byte[nSectionOffset * 2 - 1 + 1];  // header text
                        fs.Read(sHeader, 0, nSectionOffset * 2);
                        string strRevisionNumber = ConvByteArrayToStr(sHeader);
                        if ((strRevisionNumber ?? "") != "")
                        {
                            sb.AppendLine("Revision number: " + strRevisionNumber);
                        }
                        fs.Read(sHeaderOffset, 0, 2);
                        nSectionOffset = Convert.ToInt32(sHeaderOffset[1].ToString("x2") + sHeaderOffset[0].ToString("x2"), 16);
                        sHeader = new byte[nSectionOffset * 2 - 1 + 1];  // header text
                        fs.Read(sHeader, 0, nSectionOffset * 2);
                        string strHyperlinkBase = ConvByteArrayToStr(sHeader);
                        if ((strHyperlinkBase ?? "") != "")
                        {
                            sb.AppendLine("Hyperlink base: " + strHyperlinkBase);
                        }
                        var arTemp = new byte[24];
                        fs.Read(arTemp, 0, 24); // Unknown 6 4-byte long integers.
                        fs.Read(sHeaderOffset, 0, 2);
                        // This has the number of name-value pair categories
                        // that are stored next.
                        int nCategories = Convert.ToInt32(sHeaderOffset[1].ToString("x2") + sHeaderOffset[0].ToString("x2"), 16);
                        int arI;
                        var loopTo = nCategories;
                        for (arI = 1; arI <= loopTo; arI++)
                        {
                            fs.Read(sHeaderOffset, 0, 2);  // Length of the value pair
                            nSectionOffset = Convert.ToInt32(sHeaderOffset[1].ToString("x2") + sHeaderOffset[0].ToString("x2"), 16);
                            var arCatName = new byte[nSectionOffset * 2 - 1 + 1];
                            fs.Read(arCatName, 0, nSectionOffset * 2);
                            string strCatName = ConvByteArrayToStr(arCatName); // Name
                            sb.Append(strCatName + ": ");
                            fs.Read(sHeaderOffset, 0, 2);  // Length of the value pair
                            nSectionOffset = Convert.ToInt32(sHeaderOffset[1].ToString("x2") + sHeaderOffset[0].ToString("x2"), 16);
                            var arCatValue = new byte[nSectionOffset * 2 - 1 + 1];
                            fs.Read(arCatValue, 0, nSectionOffset * 2);
                            string strCatValue = ConvByteArrayToStr(arCatValue);
                            sb.AppendLine(strCatValue); // Value
                        }

                    }
                }
                // The length comes from the open stream. FormatSize picks the B, KB or MB unit.
                sb.AppendLine("Size: " + FormatSize(fs.Length));
                // This is a second lookup by path, separate from the stream. The time is local,
                // and it is formatted with the current culture.
                sb.AppendLine("Date modified: " + System.IO.File.GetLastWriteTime(Filename).ToString());
            }
            // If something goes wrong, all we do is display an arbitrary line of text
            catch (Exception)
            {
                // Lines appended before the exception are kept, so the tip can show the format
                // label and then this line. The size and date lines are skipped whenever the
                // failure happens before them.
                sb.AppendLine("Unhandled error.");
            }

            finally
            {
                try
                {
                    fs.Close();
                }
                // Do Nothing 
                catch (Exception)
                {
                }
            }

            // The result holds one line per entry, each ending in a newline, including the last.
            return sb.ToString();
        }

        #endregion  // Available Methods

        #region Private Methods/Properties

        /// <summary>
        /// Decodes little-endian UTF-16 two bytes at a time. For example, 41 00 gives "0041", which
        /// is 'A'. Zero characters are skipped, so padding and trailing nulls vanish. An empty
        /// array returns "". An odd-length array would index past its end, but the callers above
        /// always allocate an even length.
        /// </summary>
        private string ConvByteArrayToStr(byte[] byteArray)
        {
            char chrTemp;
            string strTemp = "";
            int I;
            for (I = 0; I < byteArray.Length; I += 2)
            {
                chrTemp = Strings.ChrW(Convert.ToInt32(byteArray[I + 1].ToString("x2") + byteArray[I].ToString("x2"), 16));
                if (chrTemp != 0)
                    strTemp += chrTemp.ToString();
            }
            return strTemp;
        }

        /// <summary>
        /// The thresholds are 1024 and 1024 squared, and anything at or above one MiB is shown in
        /// MB. For example, 500 gives "500 B", 1536 gives "1.50 KB", and 3145728 gives "3.00 MB".
        /// The separators follow the current culture.
        /// </summary>
        private string FormatSize(double fileSize)
        {
            if (fileSize < 1024.0)
                return string.Format("{0:N0} B", fileSize);
            else if (fileSize < 1048576.0)
                return string.Format("{0:N2} KB", fileSize / 1024.0);
            else
                return string.Format("{0:N2} MB", fileSize / 1048576.0);
        }

        #endregion  // Private Methods/Properties
    }
}
