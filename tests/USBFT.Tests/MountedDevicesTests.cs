/*
 * Feeds UTF-16 value data to the MountedDevices parser and checks the row it cuts, the Windows.old
 * label, and the null it returns for data it cannot use.
 */
using System.Text;
using USBFT.ViewModel;
using Xunit;

namespace USBFT.Tests
{
    public class MountedDevicesTests
    {
        private const string Name = @"\??\Volume{1b2c3d4e-0000-11ef-9a4b-806e6f6e6963}";

        [Fact]
        public void UsbstorValueGivesDescriptionSerialAndVolumeGuid()
        {
            // Cutting "&0" before the last '#' leaves the serial after the previous '#'. Cutting
            // up to the last '&' and taking what follows "Ven_" gives "SanDisk&Prod_Cruzer_Blade",
            // which becomes "SanDisk Cruzer Blade".
            byte[] data = Encoding.Unicode.GetBytes(@"_??_USBSTOR#Disk&Ven_SanDisk&Prod_Cruzer_Blade&Rev_1.00#4C530001230116117070&0#{53f56307-b6bf-11d0-94f2-00a0c91efb8b}");

            var row = MountedDevicesViewModel.mountedDevice(Name, data, @"SYSTEM\MountedDevices");

            Assert.Equal("SanDisk Cruzer Blade", row.DescriptionMD);
            Assert.Equal("4C530001230116117070", row.SerialMD);
            Assert.Equal("{1b2c3d4e-0000-11ef-9a4b-806e6f6e6963}", row.VolumeGuidMD);
            Assert.Equal(@"HKEY_LOCAL_MACHINE\SYSTEM\MountedDevices", row.SourceMD);
            Assert.Equal(@"Windows.old - HKEY_LOCAL_MACHINE\SYSTEM\MountedDevices", MountedDevicesViewModel.mountedDevice(Name, data, @"TEMPOLDSYSTEM\MountedDevices").SourceMD);
        }

        [Fact]
        public void ValuesOfOtherDevicesOrThatDoNotCutAreSkipped()
        {
            Assert.Null(MountedDevicesViewModel.mountedDevice(Name, Encoding.Unicode.GetBytes(@"_??_SCSI#Disk&Ven_NVMe&Prod_Samsung#4&0#{53f56307}"), @"SYSTEM\MountedDevices"));
            // With no '#' in the text, the first cut has a negative length and throws, and the
            // parser turns that into null.
            Assert.Null(MountedDevicesViewModel.mountedDevice(Name, Encoding.Unicode.GetBytes("_??_USBSTOR"), @"SYSTEM\MountedDevices"));
        }
    }
}
