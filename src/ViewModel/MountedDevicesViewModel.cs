using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using USBFT.Model;

namespace USBFT.ViewModel
{
    /// <summary>
    /// Lists the USB storage volumes named in the MountedDevices key, each with the volume GUID
    /// that MountPoints2's subkeys are named by.
    /// </summary>
    public class MountedDevicesViewModel : ViewModelBase
    {
        private ObservableCollection<MountedDevicesModel> mounteddevices;
        public ObservableCollection<MountedDevicesModel> MountedDevices
        {
            get { return mounteddevices; }
            set { mounteddevices = value; OnPropertyChanged("MountedDevices"); }
        }

        /// <summary>
        /// hive is the MountedDevices key path under HKEY_LOCAL_MACHINE. Each call starts a new
        /// list.
        /// </summary>
        public void registryMountedDevices(string hive)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => MountedDevices = new ObservableCollection<MountedDevicesModel>()));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(hive))
            {
                if (key != null)
                {
                    foreach (string name in key.GetValueNames())
                    {
                        if (name.Contains("\\??\\Volume") && key.GetValueKind(name) == RegistryValueKind.Binary)
                        {
                            MountedDevicesModel row = mountedDevice(name, (byte[])key.GetValue(name), hive);
                            if (row != null)
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => MountedDevices.Add(row)));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a value's data as UTF-16 text and cuts it as setUpAPI does:
        /// "_??_USBSTOR#Disk&amp;Ven_ABC&amp;Prod_Flash_Disk&amp;Rev_1.00#0011AB&amp;0#{guid}" gives
        /// "ABC Flash Disk" and serial "0011AB", and "\??\Volume{1b2c...}" gives "{1b2c...}".
        /// Returns null when the text names no USBSTOR device or does not cut cleanly.
        /// </summary>
        internal static MountedDevicesModel mountedDevice(string name, byte[] data, string hive)
        {
            try
            {
                string cv = Encoding.GetEncoding("utf-16").GetString(data);
                if (!cv.Contains("USBSTOR"))
                {
                    return null;
                }
                string bc = cv.Substring(0, cv.LastIndexOf('#') - 2);
                string serial = bc.Substring(bc.LastIndexOf('#') + 1);
                string cvn = bc.Substring(0, bc.LastIndexOf('&'));
                string cvn0 = Regex.Replace(cvn.Substring(cvn.LastIndexOf("Ven") + 4), "_", " ");
                string source = @"HKEY_LOCAL_MACHINE\SYSTEM\MountedDevices";
                if (hive.Contains("OLD"))
                {
                    source = "Windows.old - " + source;
                }
                return new MountedDevicesModel { DescriptionMD = Regex.Replace(cvn0, "&Prod", ""), SerialMD = serial, VolumeGuidMD = name.Substring(name.IndexOf('{')), SourceMD = source };
            }
            catch
            {
                return null;
            }
        }
    }
}
