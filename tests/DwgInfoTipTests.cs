/*
 * Tests the DWG info tip handler by writing small made-up drawings to temporary files and driving
 * the handler as the shell does. Each test compares the tip's lines with the expected ones: a
 * normal tip ends with a size line and a modification date taken from the file, and a failure
 * leaves the error line. The last test checks that registering writes the class id under the .dwg
 * key and unregistering removes it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using AlviRio.DWG.ShellExtensions;
using AlviRio.ShellExtensions;
using Microsoft.Win32;
using Xunit;

namespace AlviRio.DWG.ShellExtensions.Tests
{
    public class DwgInfoTipTests
    {
        private const string Notice1 = "Freeware from FENROTOR World";
        private const string Notice2 = "The full version is showing all properties";

        // A header tag, the summary address as 4 little-endian bytes at byte 32, and there a
        // 2-byte character count followed by the UTF-16 title.
        private static byte[] Drawing(string tag, uint address = 40, string title = "")
        {
            // The header is 40 bytes, followed by the count and the title. For "Site plan" that is
            // 40 + 2 + 9 × 2 = 60 bytes, and the default address 40 points straight at the count.
            // The tag must have at least six characters.
            var data = new byte[40 + 2 + title.Length * 2];
            Encoding.ASCII.GetBytes(tag, 0, 6, data, 0);
            BitConverter.GetBytes(address).CopyTo(data, 32);
            BitConverter.GetBytes((ushort)title.Length).CopyTo(data, 40);
            Encoding.Unicode.GetBytes(title).CopyTo(data, 42);
            return data;
        }

        private static string Write(byte[] data)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, data);
            return path;
        }

        // As the shell asks: IPersistFile.Load, then GetInfoTip, then the tip's memory is freed.
        private static string[] Tip(string path)
        {
            // Invariant culture makes the handler format sizes and dates the same way SizeAndDate
            // does here, such as "1.50 KB".
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var handler = new DwgInfoTip();
            ((IPersistFile)handler).Load(path, 0);
            IntPtr tip;
            // The handler returns S_OK even when it fails and puts the error into the text
            // instead, as the missing-file test shows.
            Assert.Equal(0, handler.GetInfoTip(QueryInfoFlags.QITIPF_DEFAULT, out tip));
            string text = Marshal.PtrToStringUni(tip);
            Marshal.FreeCoTaskMem(tip);
            // Empty lines are dropped, so only lines that hold text are compared.
            return text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string[] SizeAndDate(string path)
        {
            return new[] { "Size: " + new FileInfo(path).Length + " B", "Date modified: " + File.GetLastWriteTime(path) };
        }

        [Fact]
        public void Drawing2013ShowsVersionTitleNoticesSizeAndDate()
        {
            string path = Write(Drawing("AC1027", title: "Site plan"));
            var expected = new[] { "DWG 2013 file format", "Title: Site plan", Notice1, Notice2 }.Concat(SizeAndDate(path));
            Assert.Equal(expected, Tip(path));
        }

        [Theory]
        [InlineData("AC1015", "DWG 2000 file format")]                   // older: no title, no notices
        [InlineData("XY1234", "Unknown file format")]                    // unknown tag
        [InlineData("AC1024", "DWG 2010 file format", Notice1, Notice2)] // title count of zero
        public void HeaderGivesItsLinesBeforeSizeAndDate(string tag, params string[] lines)
        {
            string path = Write(Drawing(tag));
            Assert.Equal(lines.Concat(SizeAndDate(path)), Tip(path));
        }

        [Theory]
        [InlineData(100, "Size: 100 B")]
        [InlineData(1536, "Size: 1.50 KB")]
        [InlineData(3145728, "Size: 3.00 MB")]
        public void SizeIsShownInItsUnit(int length, string sizeLine)
        {
            // A file of zero bytes has no known tag, so only the size line is checked. 1536 is 1.5
            // × 1024 and 3145728 is 3 × 1024 × 1024.
            Assert.Contains(sizeLine, Tip(Write(new byte[length])));
        }

        [Fact]
        public void MissingFileGivesUnhandledErrorAlone()
        {
            // A fresh GUID name makes sure the file does not exist, and no size or date line
            // follows the error.
            Assert.Equal(new[] { "Unhandled error." }, Tip(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg")));
        }

        [Fact]
        public void SummaryAddressWithTopBitSetGivesVersionThenUnhandledError()
        {
            // The tag is read before the address, so the version line is kept. The address with
            // its top bit set then ends the tip with the error, before the size and date lines.
            Assert.Equal(new[] { "DWG 2013 file format", "Unhandled error." }, Tip(Write(Drawing("AC1027", 0x80000020))));
        }

        [Fact]
        public void RegistrationWritesTheClsidForDwgAndUnregistrationRemovesIt()
        {
            string key = ".dwg\\" + InfoTipHandlerBase.InfoTipKey;
            InfoTipHandlerBase.RegisterInfoTipHandler(typeof(DwgInfoTip));
            using (RegistryKey registered = Registry.ClassesRoot.OpenSubKey(key))
            {
                Assert.Equal("{" + DwgInfoTip.ClassId + "}", registered.GetValue(""));
            }
            InfoTipHandlerBase.UnregisterInfoTipHandler(typeof(DwgInfoTip));
            // Unregistering deletes the key itself, so the key can no longer be opened.
            Assert.Null(Registry.ClassesRoot.OpenSubKey(key));
        }
    }
}
