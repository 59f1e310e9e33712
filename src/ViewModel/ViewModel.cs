using System;
using System.Diagnostics;
using System.Threading.Tasks;
using USBFT.Model;

namespace USBFT.ViewModel
{
    /// <summary>
    /// The main window's DataContext. It holds the time settings that every scan reads, one
    /// instance of each scan class, and the commands that run the scans for each kind of source.
    /// </summary>
    public class ViewModel : ViewModelBase
    {
        public static ViewModel Instance { get; } = new ViewModel();

        private bool localChecked = true;
        /// <summary>
        /// True shows local times, false shows UTC. Each scan reads it on its reading thread.
        /// </summary>
        public bool LocalChecked
        {
            get { return localChecked; }
            set { localChecked = value; OnPropertyChanged("LocalChecked"); }
        }

        private string _dateformat = "dd/MM/yyyy HH:mm:ss";
        public string dateformat
        {
            get { return _dateformat; }
            set { _dateformat = value; OnPropertyChanged("dateformat"); }
        }

        private string select = string.Empty;
        /// <summary>
        /// The folder or drive the user types. Each command adds or drops its trailing backslash.
        /// </summary>
        public string Select
        {
            get { return select; }
            set { select = value; OnPropertyChanged("Select"); }
        }

        public USBSTORViewModel USBSTORViewModel { get; } = new USBSTORViewModel();
        public MountedDevicesViewModel MountedDevicesViewModel { get; } = new MountedDevicesViewModel();
        public MountPoints2ViewModel MountPoints2ViewModel { get; } = new MountPoints2ViewModel();
        public SetupapiViewModel SetupapiViewModel { get; } = new SetupapiViewModel();
        public VolumeInfoCacheViewModel VolumeInfoCacheViewModel { get; } = new VolumeInfoCacheViewModel();
        public WPDViewModel WPDViewModel { get; } = new WPDViewModel();
        public WPDBUSENUMViewModel WPDBUSENUMViewModel { get; } = new WPDBUSENUMViewModel();
        public Win10ELViewModel Win10ELViewModel { get; } = new Win10ELViewModel();
        public Win7ELViewModel Win7ELViewModel { get; } = new Win7ELViewModel();
        public LinuxViewModel LinuxViewModel { get; } = new LinuxViewModel();
        public MacViewModel MacViewModel { get; } = new MacViewModel();

        public RelayCommand LiveCommand { get; }
        public RelayCommand OfflineCommand { get; }
        public RelayCommand MountedDriveCommand { get; }
        public RelayCommand WindowsOldCommand { get; }
        public RelayCommand LinuxCommand { get; }
        public RelayCommand MacCommand { get; }

        public ViewModel()
        {
            LiveCommand = new RelayCommand(parameter => Task.Run(() => live()));
            OfflineCommand = new RelayCommand(parameter => { string folder = Select.TrimEnd('\\'); Task.Run(() => offline(folder)); });
            MountedDriveCommand = new RelayCommand(parameter => { string drive = Select.TrimEnd('\\') + "\\"; Task.Run(() => mountedDrive(drive)); });
            WindowsOldCommand = new RelayCommand(parameter => { string drive = Select.TrimEnd('\\') + "\\"; Task.Run(() => windowsOld(drive)); });
            LinuxCommand = new RelayCommand(parameter => { string folder = Select.TrimEnd('\\'); Task.Run(() => LinuxViewModel.linuxLogs(folder)); });
            MacCommand = new RelayCommand(parameter => { string folder = Select.TrimEnd('\\'); Task.Run(() => MacViewModel.macLogs(folder)); });
        }

        /// <summary>
        /// Mounts a hive file under HKEY_LOCAL_MACHINE, e.g. hive "HKLM\TEMPSYSTEM \"E:\SYSTEM\"",
        /// and waits until reg.exe has ended.
        /// </summary>
        public static void loadHive(string hive)
        {
            ProcessStartInfo info = new ProcessStartInfo("reg.exe", "load " + hive) { CreateNoWindow = true, UseShellExecute = false };
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
            }
        }

        private void live()
        {
            USBSTORViewModel.usbRegistry(@"SYSTEM\CurrentControlSet\Enum\USBSTOR", @"SYSTEM\MountedDevices");
            MountedDevicesViewModel.registryMountedDevices(@"SYSTEM\MountedDevices");
            MountPoints2ViewModel.mountPoint2(@"\Software\Microsoft\Windows\CurrentVersion\Explorer\MountPoints2", @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList");
            SetupapiViewModel.setUpAPI(@"SYSTEM\MountedDevices", Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\inf\setupapi.dev.log", Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\setupapi.log");
            VolumeInfoCacheViewModel.VolumeInfo(@"SOFTWARE\Microsoft\Windows Search\VolumeInfoCache");
            WPDViewModel.registryWPD(@"SOFTWARE\Microsoft\Windows Portable Devices\Devices");
            WPDBUSENUMViewModel.registryWPDBUSENUM(@"SYSTEM\CurrentControlSet\Enum\SWD\WPDBUSENUM");
            Win10ELViewModel.Win10EventID();
            Win7ELViewModel.connectionHistory();
        }

        /// <summary>
        /// Select is a folder of exported files, without a trailing backslash.
        /// </summary>
        private void offline(string Select)
        {
            loadHive("HKLM\\TEMPSYSTEM \"" + Select + "\\SYSTEM\"");
            loadHive("HKLM\\TEMPSOFTWARE \"" + Select + "\\SOFTWARE\"");
            registryScans("TEMP");
            MountPoints2ViewModel.mountPoint2Offline(Select);
            SetupapiViewModel.setUpAPI(@"TEMPSYSTEM\MountedDevices", Select + @"\setupapi.dev.log", Select + @"\setupapi.log");
            Win10ELViewModel.Win10EventIDOffline(Select);
            Win7ELViewModel.connectionHistoryOffline(Select);
        }

        /// <summary>
        /// drive is the drive of another Windows installation, with a trailing backslash.
        /// </summary>
        private void mountedDrive(string drive)
        {
            loadHive("HKLM\\TEMPSYSTEM \"" + drive + "Windows\\System32\\config\\SYSTEM\"");
            loadHive("HKLM\\TEMPSOFTWARE \"" + drive + "Windows\\System32\\config\\SOFTWARE\"");
            registryScans("TEMP");
            MountPoints2ViewModel.mountPoint2MountedDrive(drive);
            SetupapiViewModel.setUpAPI(@"TEMPSYSTEM\MountedDevices", drive + @"Windows\inf\setupapi.dev.log", drive + @"Windows\setupapi.log");
            Win10ELViewModel.Win10EventIDMountedDrive(drive);
            Win7ELViewModel.connectionHistoryMountedDrive(drive);
        }

        /// <summary>
        /// drive holds Windows.old, with a trailing backslash. Its hives are mounted under TEMPOLD
        /// names, and the scans label rows "Windows.old" when the key path holds OLD.
        /// </summary>
        private void windowsOld(string drive)
        {
            loadHive("HKLM\\TEMPOLDSYSTEM \"" + drive + "Windows.old\\Windows\\System32\\config\\SYSTEM\"");
            loadHive("HKLM\\TEMPOLDSOFTWARE \"" + drive + "Windows.old\\Windows\\System32\\config\\SOFTWARE\"");
            registryScans("TEMPOLD");
            MountPoints2ViewModel.mountPoint2MountedDriveOld(drive);
            SetupapiViewModel.setUpAPI(@"TEMPOLDSYSTEM\MountedDevices", drive + @"Windows.old\Windows\inf\setupapi.dev.log", drive + @"Windows.old\Windows\setupapi.log");
            Win10ELViewModel.Win10EventIDWindowsOld(drive);
            Win7ELViewModel.connectionHistoryWindowsOld(drive);
        }

        /// <summary>
        /// The registry scans of a loaded installation, on the live keys with SOFTWARE read as
        /// prefix + "SOFTWARE" and SYSTEM\CurrentControlSet as prefix + "SYSTEM\ControlSet001".
        /// </summary>
        private void registryScans(string prefix)
        {
            USBSTORViewModel.usbRegistry(prefix + @"SYSTEM\ControlSet001\Enum\USBSTOR", prefix + @"SYSTEM\MountedDevices");
            MountedDevicesViewModel.registryMountedDevices(prefix + @"SYSTEM\MountedDevices");
            VolumeInfoCacheViewModel.VolumeInfo(prefix + @"SOFTWARE\Microsoft\Windows Search\VolumeInfoCache");
            WPDViewModel.registryWPD(prefix + @"SOFTWARE\Microsoft\Windows Portable Devices\Devices");
            WPDBUSENUMViewModel.registryWPDBUSENUM(prefix + @"SYSTEM\ControlSet001\Enum\SWD\WPDBUSENUM");
        }
    }
}
