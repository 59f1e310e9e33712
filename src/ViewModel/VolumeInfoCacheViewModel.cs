/*
 * Lists the volumes recorded in a Windows Search VolumeInfoCache registry key under
 * HKEY_LOCAL_MACHINE and publishes one row per volume to a bindable collection. VolumeInfo opens
 * the given path, walks every subkey, reads its label and drive type, and takes the subkey's last
 * write time through Reg. It turns the numeric drive type into text and chooses local or UTC time
 * from the shared ViewModel settings. Every UI change, including replacing the collection, is
 * queued on the application dispatcher at Background priority, so the items are added after the
 * reset in the order they were queued.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using USBFT.Model;

namespace USBFT.ViewModel
{
    public class VolumeInfoCacheViewModel : ViewModelBase
    {
        #region Properties

        //vic
        private ObservableCollection<VolumeInfoCacheModel> volumeinfocache;
        /// <summary>
        /// The setter raises the change notification so a bound view switches to a newly assigned
        /// collection.
        /// </summary>
        public ObservableCollection<VolumeInfoCacheModel> VolumeInfoCache
        {
            get { return volumeinfocache; }
            set { volumeinfocache = value; OnPropertyChanged("VolumeInfoCache"); }
        }

        #endregion

        #region Public Methods (Parses Volume Information Cache Data)

        /// <summary>
        /// registrypath is relative to HKEY_LOCAL_MACHINE. If the key is missing, the result is
        /// only an empty collection. Application.Current must exist, because all updates go through
        /// its dispatcher.
        /// </summary>
        public void VolumeInfo(string registrypath)
        {
            var source = string.Empty;
            // The new collection is queued rather than assigned here, so it is created on the UI
            // thread ahead of every queued Add.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => VolumeInfoCache = new ObservableCollection<VolumeInfoCacheModel>()));

            using (var key = Registry.LocalMachine.OpenSubKey(registrypath))
            {
                if (key != null)
                {
                    // Each subkey name is shown as the drive letter of its row.
                    string[] subkeys = key.GetSubKeyNames();
                    for (int i = 0; i < subkeys.Length; i++)
                    {
                        var device = subkeys[i];
                        // A subkey that cannot be opened is skipped without adding a row.
                        using (var subkey = key.OpenSubKey(device))
                        {
                            if (subkey != null)
                            {
                                // A missing VolumeLabel becomes an empty string through
                                // Convert.ToString.
                                var volumelabel = Convert.ToString(subkey.GetValue("VolumeLabel"));
                                // The full hive-qualified path is built for Reg, and dTime is then
                                // treated as local time.
                                var dTime = Reg.GetRegKeyLastWriteTime("HKEY_LOCAL_MACHINE\\" + registrypath + "\\" + device);
                                var utc = dTime.ToUniversalTime();
                                // Only the values 0 to 6 are mapped to names. Any other value,
                                // such as "7", stays as its digits, and a missing value stays
                                // empty.
                                var drivetype = Convert.ToString(subkey.GetValue("DriveType"));

                                if (drivetype == "0")
                                {
                                    drivetype = "Unknown Drive";
                                }

                                if (drivetype == "1")
                                {
                                    drivetype = "No Root Directory";
                                }

                                if (drivetype == "2")
                                {
                                    drivetype = "Removable Drive";
                                }

                                if (drivetype == "3")
                                {
                                    drivetype = "Hard Disk Drive";
                                }

                                if (drivetype == "4")
                                {
                                    drivetype = "Network Drive";
                                }

                                if (drivetype == "5")
                                {
                                    drivetype = "CD-ROM Drive";
                                }

                                if (drivetype == "6")
                                {
                                    drivetype = "RAM Drive";
                                }

                                // The check is case-sensitive, so only a path containing "OLD" is
                                // labelled as coming from Windows.old.
                                if (!registrypath.Contains("OLD"))
                                {
                                    source = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows Search\\" + "VolumeInfoCache";
                                }
                                else
                                {
                                    source = "Windows.old - HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows Search\\" + "VolumeInfoCache";
                                }

                                if (ViewModel.Instance.LocalChecked)
                                {
                                    // The lambda captures locals declared inside the loop, so each
                                    // queued Add keeps its own subkey's values even though it runs
                                    // later.
                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                    new Action(() => this.VolumeInfoCache.Add(new VolumeInfoCacheModel()
                                    {
                                        VolumeLabelVIC = volumelabel,
                                        DriveLetterVIC = device,
                                        LocalTimeVIC = dTime.ToString(USBFT.ViewModel.ViewModel.Instance.dateformat),
                                        DriveTypeVIC = drivetype,
                                        SourceVIC = source,
                                    })));
                                }
                                else
                                {
                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                    new Action(() => this.VolumeInfoCache.Add(new VolumeInfoCacheModel()
                                    {
                                        VolumeLabelVIC = volumelabel,
                                        DriveLetterVIC = device,
                                        LocalTimeVIC = utc.ToString(USBFT.ViewModel.ViewModel.Instance.dateformat),
                                        DriveTypeVIC = drivetype,
                                        SourceVIC = source,
                                    })));
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
