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
    /// Lists the USB storage devices named in the system.log copied from a Mac.
    /// </summary>
    public class MacViewModel : ViewModelBase
    {
        private ObservableCollection<MacModel> mac;
        public ObservableCollection<MacModel> Mac
        {
            get { return mac; }
            set { mac = value; OnPropertyChanged("Mac"); }
        }

        /// <summary>
        /// Select is a folder of logs copied from a Mac, without a trailing backslash. Each call
        /// starts a new list.
        /// </summary>
        public void macLogs(string Select)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Mac = new ObservableCollection<MacModel>()));
            foreach (MacModel row in readMacLog(Select))
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Mac.Add(row)));
            }
        }

        /// <summary>
        /// Each "USBMSC Identifier (non-unique):" line of Select's system.log gives one row, e.g.
        /// "Dec 13 10:15:01 Johns-MacBook kernel[0]: USBMSC Identifier (non-unique):
        /// 4C530001230116117070 0x781 0x5567 0x100, 2" gives the serial, vendor, product and
        /// release "0x100". A line with fewer than four fields is skipped.
        /// </summary>
        internal static IEnumerable<MacModel> readMacLog(string Select)
        {
            string log = Select + Path.DirectorySeparatorChar + "system.log";
            if (!File.Exists(log))
            {
                yield break;
            }
            const string identifier = "USBMSC Identifier (non-unique):";
            foreach (string line in File.ReadLines(log))
            {
                int marker = line.IndexOf(identifier);
                if (marker < 0)
                {
                    continue;
                }
                string[] fields = line.Substring(marker + identifier.Length).Split(',')[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length < 4)
                {
                    continue;
                }
                int kernel = line.IndexOf("kernel[");
                string stamp = kernel > 0 ? line.Substring(0, kernel).TrimEnd() : string.Empty;
                int space = stamp.LastIndexOf(' ');
                yield return new MacModel
                {
                    DateMac = space > 0 ? stamp.Substring(0, space) : string.Empty,
                    HostNameMac = stamp.Substring(space + 1),
                    SerialMac = fields[0],
                    VendorIDMac = fields[1],
                    ProductIDMac = fields[2],
                    DeviceReleaseMac = fields[3]
                };
            }
        }
    }
}
