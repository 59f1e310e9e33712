using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using USBFT.Model;

namespace USBFT.ViewModel
{
    /// <summary>
    /// Lists the USB devices that the kernel announced in logs copied from a Linux system.
    /// </summary>
    public class LinuxViewModel : ViewModelBase
    {
        private ObservableCollection<LinuxModel> linux;
        public ObservableCollection<LinuxModel> Linux
        {
            get { return linux; }
            set { linux = value; OnPropertyChanged("Linux"); }
        }

        /// <summary>
        /// Select is a folder of logs copied from a Linux system, without a trailing backslash.
        /// Each call starts a new list.
        /// </summary>
        public void linuxLogs(string Select)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Linux = new ObservableCollection<LinuxModel>()));
            foreach (LinuxModel row in readLinuxLogs(Select))
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Linux.Add(row)));
            }
        }

        /// <summary>
        /// Reads the syslog, messages and kern.log files of the folder, leaving out .gz archives.
        /// A "New USB device found" line starts a device, later Product, Manufacturer and
        /// SerialNumber lines fill it, and the next device or the end of the file ends it.
        /// </summary>
        internal static IEnumerable<LinuxModel> readLinuxLogs(string Select)
        {
            if (!Directory.Exists(Select))
            {
                yield break;
            }
            foreach (string file in Directory.GetFiles(Select + Path.DirectorySeparatorChar))
            {
                string name = Path.GetFileName(file);
                if (!(name.StartsWith("syslog") || name.StartsWith("messages") || name.StartsWith("kern.log")) || name.EndsWith(".gz"))
                {
                    continue;
                }
                LinuxModel device = null;
                foreach (string line in File.ReadLines(file))
                {
                    if (line.Contains("New USB device found, idVendor="))
                    {
                        if (device != null)
                        {
                            yield return device;
                        }
                        // "Dec 13 10:15:01 lab kernel: ..." gives the date "Dec 13 10:15:01" and
                        // the host "lab".
                        int kernel = line.IndexOf("kernel:");
                        string stamp = kernel > 0 ? line.Substring(0, kernel).TrimEnd() : string.Empty;
                        int space = stamp.LastIndexOf(' ');
                        device = new LinuxModel
                        {
                            DateLinux = space > 0 ? stamp.Substring(0, space) : string.Empty,
                            HostNameLinux = stamp.Substring(space + 1),
                            VendorIDLinux = idValue(line, "idVendor="),
                            ProductIDLinux = idValue(line, "idProduct="),
                            SourceLinux = file
                        };
                    }
                    else if (device != null && line.Contains("Product: "))
                    {
                        device.ProductLinux = line.Substring(line.IndexOf("Product: ") + 9);
                    }
                    else if (device != null && line.Contains("Manufacturer: "))
                    {
                        device.ManufacturerLinux = line.Substring(line.IndexOf("Manufacturer: ") + 14);
                    }
                    else if (device != null && line.Contains("SerialNumber: "))
                    {
                        device.SerialLinux = line.Substring(line.IndexOf("SerialNumber: ") + 14);
                    }
                }
                if (device != null)
                {
                    yield return device;
                }
            }
        }

        /// <summary>
        /// The value after key, up to the next comma or the end of the line: "idVendor=0781,
        /// idProduct=5567" gives "0781" for "idVendor=".
        /// </summary>
        private static string idValue(string line, string key)
        {
            int start = line.IndexOf(key);
            if (start < 0)
            {
                return string.Empty;
            }
            string value = line.Substring(start + key.Length);
            int comma = value.IndexOf(',');
            return comma < 0 ? value : value.Substring(0, comma);
        }
    }
}
