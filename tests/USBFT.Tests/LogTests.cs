/*
 * Writes small Linux and Mac log files into a fresh temporary folder and checks the rows that the
 * two log readers build from them, including which files and lines they skip.
 */
using System;
using System.IO;
using System.Linq;
using USBFT.ViewModel;
using Xunit;

namespace USBFT.Tests
{
    public class LogTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance keeps each test's folder apart, and Dispose deletes
        /// the folder with everything written into it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "usbft-" + Guid.NewGuid().ToString("N"));

        public LogTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// This line gives date "Dec 13 10:15:01", host "lab", vendor "0781" and product "5567",
        /// with the product cut at the comma before bcdDevice.
        /// </summary>
        private const string Found = "Dec 13 10:15:01 lab kernel: [ 8.1] usb 1-1: New USB device found, idVendor=0781, idProduct=5567, bcdDevice= 1.00";

        [Fact]
        public void LinuxDeviceRunsFromItsFoundLineToTheNextOrTheEnd()
        {
            // The first Product line comes before any found line and is ignored. The "device
            // strings" line has Product= rather than "Product: ", so it fills nothing. The last
            // line ends the first device and starts a second.
            File.WriteAllLines(Path.Combine(folder, "syslog"), new[]
            {
                "Dec 13 10:14:00 lab kernel: [ 7.0] usb 1-2: Product: Before any device",
                Found,
                "Dec 13 10:15:01 lab kernel: [ 8.1] usb 1-1: New USB device strings: Mfr=1, Product=2, SerialNumber=3",
                "Dec 13 10:15:01 lab kernel: [ 8.1] usb 1-1: Product: Cruzer Blade",
                "Dec 13 10:15:01 lab kernel: [ 8.1] usb 1-1: Manufacturer: SanDisk",
                "Dec 13 10:15:01 lab kernel: [ 8.1] usb 1-1: SerialNumber: 4C530001230116117070",
                "2026-12-13T11:00:00.123456+00:00 lab2 kernel: [ 9.0] usb 1-2: New USB device found, idVendor=090c, idProduct=1000",
            });

            var rows = LinuxViewModel.readLinuxLogs(folder).ToList();

            Assert.Equal(2, rows.Count);
            Assert.Equal(new[] { "Dec 13 10:15:01", "lab", "0781", "5567", "Cruzer Blade", "SanDisk", "4C530001230116117070", Path.Combine(folder, "syslog") },
                new[] { rows[0].DateLinux, rows[0].HostNameLinux, rows[0].VendorIDLinux, rows[0].ProductIDLinux, rows[0].ProductLinux, rows[0].ManufacturerLinux, rows[0].SerialLinux, rows[0].SourceLinux });
            // The last space in the ISO stamp splits it from host "lab2", and idProduct runs to
            // the end of the line. No later lines fill the other fields, so the test expects them
            // to be empty.
            Assert.Equal(new[] { "2026-12-13T11:00:00.123456+00:00", "lab2", "090c", "1000", "", "", "" },
                new[] { rows[1].DateLinux, rows[1].HostNameLinux, rows[1].VendorIDLinux, rows[1].ProductIDLinux, rows[1].ProductLinux, rows[1].ManufacturerLinux, rows[1].SerialLinux });
        }

        [Fact]
        public void LinuxReadsOnlySyslogMessagesAndKernLogFilesThatAreNotArchives()
        {
            // syslog.1 passes the prefix test, kern.log.2.gz fails on .gz and auth.log fails on
            // its prefix, so three rows are expected. The names are sorted because the order of
            // the files is not fixed.
            foreach (string name in new[] { "syslog.1", "messages", "kern.log", "kern.log.2.gz", "auth.log" })
            {
                File.WriteAllLines(Path.Combine(folder, name), new[] { Found });
            }

            var sources = LinuxViewModel.readLinuxLogs(folder).Select(row => Path.GetFileName(row.SourceLinux)).OrderBy(name => name);

            Assert.Equal(new[] { "kern.log", "messages", "syslog.1" }, sources);
            Assert.Empty(LinuxViewModel.readLinuxLogs(Path.Combine(folder, "missing")));
        }

        [Fact]
        public void MacIdentifierLinesGiveRows()
        {
            // The second line has only two fields after the marker and the third line has no
            // marker, so only the first line gives a row. Its ", 2" is dropped before the split.
            File.WriteAllLines(Path.Combine(folder, "system.log"), new[]
            {
                "Dec 13 10:15:01 Johns-MacBook kernel[0]: USBMSC Identifier (non-unique): 4C530001230116117070 0x781 0x5567 0x100, 2",
                "Dec 13 10:16:00 Johns-MacBook kernel[0]: USBMSC Identifier (non-unique): 0x781 0x5567",
                "Dec 13 10:17:00 Johns-MacBook loginwindow[88]: login",
            });

            var row = Assert.Single(MacViewModel.readMacLog(folder));

            Assert.Equal(new[] { "Dec 13 10:15:01", "Johns-MacBook", "4C530001230116117070", "0x781", "0x5567", "0x100" },
                new[] { row.DateMac, row.HostNameMac, row.SerialMac, row.VendorIDMac, row.ProductIDMac, row.DeviceReleaseMac });
            Assert.Empty(MacViewModel.readMacLog(Path.Combine(folder, "missing")));
        }
    }
}
