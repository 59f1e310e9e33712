/*
 * Fills the MountPoints2 list with one row per brace-containing subkey of each user's Explorer
 * MountPoints2 key, pairing it with the user's profile folder name and the key's last-write time.
 * mountPoint2 reads the live HKEY_USERS hive and matches each SID against a profile list key. The
 * other three methods walk a profile list under HKLM\TEMPSOFTWARE or HKLM\TEMPOLDSOFTWARE, load
 * each user's NTUSER.DAT through ViewModel.loadHive and read it from the loaded key. Every method
 * first queues a reset of the collection and then queues each add on the UI dispatcher, so the
 * list is only changed on the UI thread while the registry walk runs on the caller's thread.
 * LocalChecked picks local or UTC display of each time.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using USBFT.Model;
using USBFT.ViewModel;
using USBFT.Commands;

namespace USBFT.ViewModel

{
    // ListView MountPoints2
    public class MountPoints2ViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field; it is null until a method's queued reset has run.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<MountPoints2Model> mountpoints2;
        /// <summary>
        /// Bound list of rows. The setter raises PropertyChanged so the view picks up a replaced
        /// collection, which matters because every scan swaps in a new collection rather than
        /// clearing the old one.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MountPoints2Model> MountPoints2
        {
            get
            {
                return mountpoints2;
            }
            set
            {
                mountpoints2 = value;
                OnPropertyChanged("MountPoints2");
            }
        }

        /// <summary>
        /// Scans the live registry. mp is appended directly to each HKEY_USERS subkey name, so it
        /// must begin with a backslash. friendly is a HKLM subkey path whose subkeys are SIDs with
        /// a ProfileImagePath value. The method returns once the walk is done, and rows appear as
        /// the queued dispatcher actions run.
        /// </summary>
        public void mountPoint2(string mp, string friendly)
        {
            // Queued first at Background priority. Dispatcher actions of the same priority run in
            // the order they were queued, so this reset runs before any add queued below and every
            // row lands in the new collection.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => MountPoints2 = new System.Collections.ObjectModel.ObservableCollection<MountPoints2Model>()));
            using (RegistryKey parent = Registry.Users)
            {
                if (parent != null)
                {
                    // Every subkey name under HKEY_USERS is tried. Names with no exactly matching
                    // profile list entry reach no add.
                    string[] getusernames = parent.GetSubKeyNames();
                    for (int u = 0; u < getusernames.Length; u++)
                    {
                        {
                            string getusersids = getusernames[u];
                            // Any exception while reading one user's keys ends that user's pass
                            // through the empty catch, and the loop moves on to the next name. One
                            // example is enumerating a MountPoints2 key that failed to open.
                            try
                            {
                                using (RegistryKey getregistry = Registry.Users.OpenSubKey(getusersids + mp))
                                using (RegistryKey profiles = Registry.LocalMachine.OpenSubKey(friendly))
                                foreach (string volume in getregistry.GetSubKeyNames())
                                {
                                    // Only subkey names containing a brace become rows; all others
                                    // are skipped.
                                    if (volume.Contains("{"))
                                    {
                                        // RegistryKey.ToString gives the full key name, so the
                                        // path passed on starts with HKEY_USERS and ends with the
                                        // volume subkey name.
                                        DateTime dTime = Model.Reg.GetRegKeyLastWriteTime(getregistry.ToString() + "\\" + volume);
                                        // Both forms are computed here. LocalChecked is read when
                                        // the action is queued to pick one form, while dateformat
                                        // is read only when the queued action runs.
                                        DateTime utc = dTime.ToUniversalTime();
                                        {
                                            // The whole profile list is scanned again for every
                                            // volume of the user. Matching is an exact,
                                            // case-sensitive string compare against the HKEY_USERS
                                            // subkey name.
                                            foreach (string SID in profiles.GetSubKeyNames())
                                            {
                                                if (SID == getusersids)
                                                {
                                                    // A null subkey adds nothing for this SID.
                                                    using (RegistryKey P_item = profiles.OpenSubKey(SID))
                                                    if (P_item != null)
                                                    {
                                                        // Adding items
                                                        string exppath = Convert.ToString(P_item.GetValue("ProfileImagePath"));
                                                        // Keeps the text after the last backslash, so
                                                        // C:\Users\Test User gives Test User. A path with no
                                                        // backslash is kept whole, because LastIndexOf
                                                        // returns -1 and the substring starts at 0.
                                                        string _name = exppath.Substring(exppath.LastIndexOf('\\') + 1);
                                                        // The source text is fixed apart from the SID and
                                                        // does not reflect the mp or friendly arguments.
                                                        string Source = "HKEY_USERS\\" + getusersids + "\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\MountPoints2" + System.Environment.NewLine + "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList";
                                                        // The lambdas capture getusersids, _name, volume,
                                                        // dTime, utc and Source. Each is declared inside the
                                                        // loops, so every queued action keeps its own
                                                        // iteration's values even though it runs later.
                                                        if (ViewModel.Instance.LocalChecked == true)
                                                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { MountPoints2.Add(new MountPoints2Model { SIDMP2 = getusersids, UserProfileMP2 = _name, VolumeGuidMP2 = volume, LastModifiedMP2 = dTime.ToString(ViewModel.Instance.dateformat), SourceMP2 = Source }); }
                                            ));
                                        else
                                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { MountPoints2.Add(new MountPoints2Model { SIDMP2 = getusersids, UserProfileMP2 = _name, VolumeGuidMP2 = volume, LastModifiedMP2 = utc.ToString(ViewModel.Instance.dateformat), SourceMP2 = Source }); }
                                                ));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            catch
                            {
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads an offline system. Select is a root folder without a trailing backslash, so
        /// E:\Mount gives E:\Mount\Users\ plus the folder name plus \NTUSER.DAT. The profile list
        /// must already be reachable under HKLM\TEMPSOFTWARE. When that key is absent, only the
        /// reset is queued and the list stays empty.
        /// </summary>
        public void mountPoint2Offline(string Select)
        {
            // Same ordered reset as in mountPoint2, so rows from an earlier scan never mix with
            // this one.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => MountPoints2 = new System.Collections.ObjectModel.ObservableCollection<MountPoints2Model>()));

            using (RegistryKey profiles = Registry.LocalMachine.OpenSubKey("TEMPSOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList"))
            {
                if (profiles != null)
                {
                    string[] getusernames = profiles.GetSubKeyNames();
                    for (int u = 0; u < getusernames.Length; u++)
                    {
                        {
                            string getusersids = getusernames[u];
                            string exppath;
                            // The profile subkey is opened only to read its image path and is
                            // closed before any hive work starts.
                            using (RegistryKey profile = profiles.OpenSubKey(getusersids))
                                exppath = Convert.ToString(profile.GetValue("ProfileImagePath"));
                            // Folder name taken as in mountPoint2. The file path is built before
                            // spaces are removed, so it keeps the real folder name.
                            string _name = exppath.Substring(exppath.LastIndexOf("\\") + 1);
                            string userpath = Select + "\\Users\\" + _name + "\\NTUSER.DAT";

                            // Profiles whose NTUSER.DAT is not found under the root are skipped
                            // without loading anything.
                            if (System.IO.File.Exists(userpath))
                            {
                                // Spaces are stripped only after the file path is built, so Test
                                // User becomes TestUser. This stripped form is used for the hive
                                // key name and is also what appears in UserProfileMP2 and Source.
                                _name = _name.Replace(" ", "");
                                // The argument is the target key followed by the quoted file path,
                                // e.g. HKLM\TEMPTestUser "E:\Mount\Users\Test User\NTUSER.DAT".
                                // The key opened next uses the same TEMP plus name form, so the
                                // two strings must stay in step.
                                ViewModel.loadHive("HKLM\\TEMP" + _name + " \"" + userpath + "\"");
                                using (RegistryKey registry = Registry.LocalMachine.OpenSubKey("TEMP" + _name + "\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\MountPoints2"))
                                {
                                    // A hive with no MountPoints2 key, or one that did not load,
                                    // yields no rows for that user.
                                    if (registry != null)
                                    {
                                        foreach (string volume in registry.GetSubKeyNames())
                                        {
                                            if (volume.Contains("{"))
                                            {
                                                // The source names the hive by the stripped user
                                                // name rather than by the full file path.
                                                string Source = _name + "\\NTUSER.DAT\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\MountPoints2" + System.Environment.NewLine + "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList";
                                                // Same last-write lookup as the live scan, here on a
                                                // key name under HKEY_LOCAL_MACHINE\TEMP plus the
                                                // user name.
                                                DateTime dTime = Model.Reg.GetRegKeyLastWriteTime(registry.ToString() + "\\" + volume);
                                                DateTime utc = dTime.ToUniversalTime();

                                                // Adding items
                                                if (ViewModel.Instance.LocalChecked == true)
                                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { MountPoints2.Add(new MountPoints2Model { SIDMP2 = getusersids, UserProfileMP2 = _name, VolumeGuidMP2 = volume, LastModifiedMP2 = dTime.ToString(ViewModel.Instance.dateformat), SourceMP2 = Source }); }
                                    ));
                                else
                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { MountPoints2.Add(new MountPoints2Model { SIDMP2 = getusersids, UserProfileMP2 = _name, VolumeGuidMP2 = volume, LastModifiedMP2 = utc.ToString(ViewModel.Instance.dateformat), SourceMP2 = Source }); }
                                        ));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as mountPoint2Offline, but driveletter is joined directly to Users\, so it
        /// must end in a backslash. E:\ gives E:\Users\ plus the folder name plus \NTUSER.DAT.
        /// </summary>
        public void mountPoint2MountedDrive(string driveletter)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => MountPoints2 = new System.Collections.ObjectModel.ObservableCollection<MountPoints2Model>()));

            // Reads the same TEMPSOFTWARE profile list as the offline scan, so that list must be
            // loaded before this call.
            using (RegistryKey profiles = Registry.LocalMachine.OpenSubKey("TEMPSOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList"))
            {
                if (profiles != null)
                {
                    string[] getusernames = profiles.GetSubKeyNames();
                    for (int u = 0; u < getusernames.Length; u++)
                    {
                        {
                            string getusersids = getusernames[u];
                            string exppath;
                            using (RegistryKey profile = profiles.OpenSubKey(getusersids))
                                exppath = Convert.ToString(profile.GetValue("ProfileImagePath"));
                            string _name = exppath.Substring(exppath.LastIndexOf("\\") + 1);
                            string userpath = driveletter + "Users\\" + _name + "\\NTUSER.DAT";

                            if (System.IO.File.Exists(userpath))
                            {
                                _name = _name.Replace(" ", "");
                                // Loads under HKLM\TEMP plus the stripped name, matching the
                                // OpenSubKey path on the next line.
                                ViewModel.loadHive("HKLM\\TEMP" + _name + " \"" + userpath + "\"");
                                using (RegistryKey registry = Registry.LocalMachine.OpenSubKey("TEMP" + _name + "\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\MountPoints2"))
                                {
                                    if (registry != null)
                                    {
                                        foreach (string volume in registry.GetSubKeyNames())
                                        {
                                            if (volume.Contains("{"))
                                            {
                                                string Source = _name + "\\NTUSER.DAT\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\MountPoints2" + System.Environment.NewLine + "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList";
                                                DateTime dTime = Model.Reg.GetRegKeyLastWriteTime(registry.ToString() + "\\" + volume);
                                                DateTime utc = dTime.ToUniversalTime();

                                                // Adding items
                                                if (ViewModel.Instance.LocalChecked == true)
                                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { MountPoints2.Add(new MountPoints2Model { SIDMP2 = getusersids, UserProfileMP2 = _name, VolumeGuidMP2 = volume, LastModifiedMP2 = dTime.ToString(ViewModel.Instance.dateformat), SourceMP2 = Source }); }
                                    ));
                                else
                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { MountPoints2.Add(new MountPoints2Model { SIDMP2 = getusersids, UserProfileMP2 = _name, VolumeGuidMP2 = volume, LastModifiedMP2 = utc.ToString(ViewModel.Instance.dateformat), SourceMP2 = Source }); }
                                        ));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Variant for a Windows.old tree. The profile list comes from HKLM\TEMPOLDSOFTWARE and the
        /// files from the drive's Windows.old\Users folders. Hives are placed under a TEMPOLD
        /// prefix instead of the TEMP prefix used by the two methods above.
        /// </summary>
        public void mountPoint2MountedDriveOld(string driveletter)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => MountPoints2 = new System.Collections.ObjectModel.ObservableCollection<MountPoints2Model>()));

            using (RegistryKey profiles = Registry.LocalMachine.OpenSubKey("TEMPOLDSOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList"))
            {
                if (profiles != null)
                {
                    string[] getusernames = profiles.GetSubKeyNames();
                    for (int u = 0; u < getusernames.Length; u++)
                    {
                        {
                            string getusersids = getusernames[u];
                            string exppath;
                            using (RegistryKey profile = profiles.OpenSubKey(getusersids))
                                exppath = Convert.ToString(profile.GetValue("ProfileImagePath"));
                            string _name = exppath.Substring(exppath.LastIndexOf("\\") + 1);
                            // E:\ with Test User gives E:\Windows.old\Users\Test User\NTUSER.DAT.
                            string userpath = driveletter + "Windows.old\\Users\\" + _name + "\\NTUSER.DAT";

                            if (System.IO.File.Exists(userpath))
                            {
                                _name = _name.Replace(" ", "");
                                // The TEMPOLD prefix here must match the OpenSubKey path on the
                                // next line.
                                ViewModel.loadHive("HKLM\\TEMPOLD" + _name + " \"" + userpath + "\"");
                                using (RegistryKey registry = Registry.LocalMachine.OpenSubKey("TEMPOLD" + _name + "\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\MountPoints2"))
                                {
                                    if (registry != null)
                                    {
                                        foreach (string volume in registry.GetSubKeyNames())
                                        {
                                            if (volume.Contains("{"))
                                            {
                                                // The leading \Windows.old - text marks rows from
                                                // the old tree in the Source column.
                                                string Source = "\\Windows.old - " + _name + "\\NTUSER.DAT\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\MountPoints2" + System.Environment.NewLine + "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList";
                                                DateTime dTime = Model.Reg.GetRegKeyLastWriteTime(registry.ToString() + "\\" + volume);
                                                DateTime utc = dTime.ToUniversalTime();

                                                // Adding items
                                                if (ViewModel.Instance.LocalChecked == true)
                                                {
                                                    // Same capture and ordering rules as the other
                                                    // scans. The two branches queue the same row except
                                                    // for the time value.
                                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                                    {
                                                        MountPoints2.Add(new MountPoints2Model { SIDMP2 = getusersids, UserProfileMP2 = _name, VolumeGuidMP2 = volume, LastModifiedMP2 = dTime.ToString(ViewModel.Instance.dateformat), SourceMP2 = Source });
                                                    }
                                                    ));
                                                }

                                                else
                                                {
                                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                                    {
                                                        MountPoints2.Add(new MountPoints2Model { SIDMP2 = getusersids, UserProfileMP2 = _name, VolumeGuidMP2 = volume, LastModifiedMP2 = utc.ToString(ViewModel.Instance.dateformat), SourceMP2 = Source });
                                                    }
                                                    ));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
