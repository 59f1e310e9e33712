/*
 * Lists the subkeys of a registry path under HKEY_LOCAL_MACHINE as rows of a bindable collection.
 * Each subkey that opens becomes one row with its DeviceDesc, Mfg and FriendlyName values, a
 * last-write time and a source label. registryWPDBUSENUM reads the registry on the calling thread
 * but queues every change to WPDBUSENUM on the WPF dispatcher at Background priority: first a
 * fresh empty collection, then one Add per subkey. Rows therefore appear only after the call
 * returns and the queue drains. The shared ViewModel.Instance settings LocalChecked and dateformat
 * choose the time zone and text format of each timestamp.
 */
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows;
using Microsoft.Win32;
using System;

namespace USBFT.ViewModel
{
    /// <summary>
    /// Each call to registryWPDBUSENUM replaces the bound collection instead of adding to it, so
    /// only the rows of the latest read remain.
    /// </summary>
    public class WPDBUSENUMViewModel : ViewModelBase
    {
        private ObservableCollection<Model.WPDBUSENUMModel> wpdbusenum;

        public ObservableCollection<Model.WPDBUSENUMModel> WPDBUSENUM
        {
            get { return wpdbusenum; }
            // Raising the notification lets bindings move to the new collection object; rows added
            // to it later reach the view through the collection's own change events.
            set { wpdbusenum = value; OnPropertyChanged("WPDBUSENUM"); }
        }

        /// <summary>
        /// wpd is a path relative to HKEY_LOCAL_MACHINE. If it does not open, the list still ends
        /// empty, because the reset below is queued before the key is tried.
        /// </summary>
        public void registryWPDBUSENUM(string wpd)
        {
            // Declared outside the loop and captured by the queued lambdas, so each Add reads the
            // value current when it runs; the result is the same for every subkey because the
            // value depends only on wpd.
            String sourceenum = string.Empty;
            // Queued ahead of every Add at the same priority, so the dispatcher installs the empty
            // collection first and rows from an earlier call are dropped.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => WPDBUSENUM = new ObservableCollection<Model.WPDBUSENUMModel>()));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(wpd))
            {
                if (key != null)
                {
                    foreach (String cKey in key.GetSubKeyNames())
                    {
                        // An exception while reading one subkey, including from the last-write
                        // lookup, is swallowed, so only that subkey is skipped and the loop moves
                        // on.
                        try
                        {
                            using (RegistryKey sKey = key.OpenSubKey(cKey))
                            {

                                if (sKey != null)
                                {
                                    // Convert.ToString turns a missing value (null) into an empty
                                    // string, so an absent value shows as a blank cell instead of
                                    // failing.
                                    string description = Convert.ToString(sKey.GetValue("DeviceDesc"));
                                    string mfg = Convert.ToString(sKey.GetValue("Mfg"));
                                    string friendlyname = Convert.ToString(sKey.GetValue("FriendlyName"));
                                    // The full path is rebuilt as text from the root name, wpd and
                                    // the subkey name, e.g. "HKEY_LOCAL_MACHINE\" + wpd + "\" +
                                    // cKey.
                                    DateTime dTime = Model.Reg.GetRegKeyLastWriteTime(("HKEY_LOCAL_MACHINE\\" + wpd + "\\" + cKey));
                                    // Both the local and the UTC form are computed here;
                                    // LocalChecked below decides which one is shown.
                                    DateTime utc = dTime.ToUniversalTime();

                                    // Contains is case-sensitive, so only an upper-case "OLD" in
                                    // wpd gives the Windows.old label.
                                    if (!wpd.Contains("OLD"))
                                    {
                                        sourceenum = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Enum\\SWD\\WPDBUSENUM";
                                    }

                                    else
                                    {
                                        sourceenum = "Windows.old - HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Enum\\SWD\\WPDBUSENUM";
                                    }

                                    // LocalChecked is read on the calling thread for each subkey,
                                    // while dateformat is read only later, when the queued action
                                    // runs on the UI thread.
                                    if (ViewModel.Instance.LocalChecked == true)
                                    {
                                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                        {
                                            WPDBUSENUM.Add(new Model.WPDBUSENUMModel
                                            {
                                                DescriptionEnum = description,
                                                MFGEnum = mfg,
                                                FriendlyNameEnum = friendlyname,
                                                LastModifiedDateEnum = dTime.ToString(ViewModel.Instance.dateformat),
                                                SourceEnum = sourceenum
                                            });
                                        }));
                                    }

                                    else
                                    {
                                        // Any LocalChecked value other than true shows the time
                                        // converted to UTC.
                                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                        {
                                            WPDBUSENUM.Add(new Model.WPDBUSENUMModel
                                            {
                                                DescriptionEnum = description,
                                                MFGEnum = mfg,
                                                FriendlyNameEnum = friendlyname,
                                                LastModifiedDateEnum = utc.ToString(ViewModel.Instance.dateformat),
                                                SourceEnum = sourceenum
                                            });
                                        }));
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
}
