/*
 * Reads USB storage history from registry keys under HKEY_LOCAL_MACHINE and publishes it as rows
 * of an observable collection for the view. usbRegistry walks two levels of subkeys under one key
 * path. For each device instance it takes a timestamp from the last write time of a parameter
 * subkey, cuts a serial from the instance name, reads FriendlyName, and asks mountedDevices for a
 * drive name. mountedDevices finds that name by decoding binary values under a second key path
 * with the help of StringToByteArray. Every change to the collection, the initial replacement and
 * each added row, is queued on the application dispatcher, so the collection is only changed on
 * the dispatcher's thread.
 */
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using USBFT.Model;

namespace USBFT.ViewModel
{
    /// <summary>
    /// Holds the bound USBSTOR collection together with the registry scan that fills it; each call
    /// to usbRegistry replaces the collection, so rows from an earlier scan are dropped.
    /// </summary>
    public class USBSTORViewModel : ViewModelBase
    {
        private ObservableCollection<Model.USBSTORModel> usbstor;
        /// <summary>
        /// Replacing the whole collection goes through this setter, which calls OnPropertyChanged
        /// with the property name so bindings pick up the new instance; adding rows to an existing
        /// instance relies on the collection's own change events instead.
        /// </summary>
        public ObservableCollection<Model.USBSTORModel> USBSTOR
        {
            get { return usbstor; }

            set
            {
                usbstor = value;
                OnPropertyChanged("USBSTOR");
            }
        }        

        /// <summary>
        /// reghive is a key path under HKEY_LOCAL_MACHINE whose subkeys, and their subkeys, are
        /// scanned as device instances; hive is the key path handed to mountedDevices for the drive
        /// lookup. Rows arrive asynchronously through the dispatcher, so the collection may still
        /// be filling after this method returns.
        /// </summary>
        public void usbRegistry(string reghive, string hive)

        {
            // Declared at method scope, so every queued lambda reads this one variable when it
            // runs, not when it was queued; within a call it only ever gets a value that depends
            // on reghive, so each row shows the same text.
            string source = String.Empty;
            // Queued at the same Background priority as the later adds, so the dispatcher runs
            // this replacement before any row is added to the new collection.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => USBSTOR = new ObservableCollection<Model.USBSTORModel>()));
            // Open the USBStor key of current control set.
            using (RegistryKey rootKey =
                Registry.LocalMachine.OpenSubKey(reghive))
            {
                // A missing reghive key leaves only the empty collection queued above.
                if (rootKey != null)
                {
                    // For each device instance ID under USBStor key.
                    foreach (string deviceClass in rootKey.GetSubKeyNames())
                    {
                        // For each device instance under device instance id key.
                        using (RegistryKey subkey =
                            Registry.LocalMachine.OpenSubKey(reghive +
                            "\\" + deviceClass))
                        {
                            foreach (string deviceinstance in
                                subkey.GetSubKeyNames())
                            {
                                // One try per device instance: any exception, such as a bad
                                // instance name or an unreadable key, skips that instance and the
                                // loop goes on with the next.
                                try
                                {
                                    //registry key values
                                    using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(reghive + "\\" + deviceClass + "\\" + deviceinstance + "\\Device Parameters\\Imapi"))
                                    {
                                        // The timestamp comes from the first parameter key found,
                                        // in this order: Device Parameters\Imapi, then Device
                                        // Parameters\Partmgr, then Device Parameters itself.
                                        if (rk != null)
                                        {
                                            // The last write time of the Imapi key is used as the
                                            // time of the row.
                                            DateTime dTime = Reg.GetRegKeyLastWriteTime("HKEY_LOCAL_MACHINE\\" + reghive + "\\" + deviceClass + "\\" + deviceinstance + "\\Device Parameters\\Imapi");
                                            DateTime utc = dTime.ToUniversalTime();
                                            // Everything before the last '&' is kept, so an
                                            // instance named "ABC123&0" gives "ABC123". A name
                                            // with no '&' makes LastIndexOf return -1, Substring
                                            // throws, and the catch below skips the instance.
                                            string serialnumber = deviceinstance.Substring(0, deviceinstance.LastIndexOf('&'));
                                            // The full instance name, including its "&" suffix, is
                                            // what mountedDevices compares against the decoded
                                            // value text, not the shortened serial.
                                            string drive = mountedDevices(deviceinstance, hive);
                                            string nl = Environment.NewLine;
                                            // String.Contains here is ordinal and case-sensitive,
                                            // so only an upper-case "OLD" in reghive selects the
                                            // Windows.old label.
                                            if (!reghive.Contains("OLD"))
                                            {
                                                source = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\USBSTOR" + nl + @"HKEY_LOCAL_MACHINE\SYSTEM\MountedDevices";
                                            }
                                            else
                                            {
                                                source = @"Windows.old - HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\USBSTOR" + nl + @"HKEY_LOCAL_MACHINE\SYSTEM\MountedDevices";
                                            }
                                            //device params
                                            using (RegistryKey key = subkey.OpenSubKey(deviceinstance))
                                            {
                                                if (key != null)
                                                {
                                                    // Convert.ToString turns a missing value into an
                                                    // empty string, so an instance without FriendlyName
                                                    // is filtered out by the next check and gets no row.
                                                    var friendlyname = Convert.ToString(key.GetValue("FriendlyName"));
                                                    if (!string.IsNullOrEmpty(friendlyname))
                                                    {
                                                        // LocalChecked is read during the scan and picks the
                                                        // local or UTC time, but dateformat is read inside
                                                        // the lambda, so the format in force when the
                                                        // dispatcher runs the add is the one used.
                                                        if (ViewModel.Instance.LocalChecked)
                                                        {
                                                            // friendlyname, dTime, serialnumber and drive are
                                                            // declared inside the loop body, so each queued
                                                            // lambda keeps the values of its own instance.
                                                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => USBSTOR.Add(new USBSTORModel() { DescriptionUSBSTOR = friendlyname, LocalTimeUSBSTOR = dTime.ToString(ViewModel.Instance.dateformat), SerialUSBSTOR = serialnumber, DriveLetterUSBSTOR = drive, SourceUSBSTOR = source })));
                                                        }
                                                        else
                                                        {
                                                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => USBSTOR.Add(new USBSTORModel() { DescriptionUSBSTOR = friendlyname, LocalTimeUSBSTOR = utc.ToString(ViewModel.Instance.dateformat), SerialUSBSTOR = serialnumber, DriveLetterUSBSTOR = drive, SourceUSBSTOR = source })));
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                        else if (rk is null)
                                        {
                                            //registry key values
                                            using (RegistryKey rkey = Registry.LocalMachine.OpenSubKey(reghive + "\\" + deviceClass + "\\" + deviceinstance + "\\Device Parameters\\Partmgr"))
                                            {
                                                // Reached only when the Imapi key is absent; the
                                                // steps below repeat the Imapi branch with the
                                                // Partmgr key's write time.
                                                if (rkey != null)
                                                {
                                                    // Last write time of the Partmgr key, used as the
                                                    // row's time.
                                                    DateTime dTime = Reg.GetRegKeyLastWriteTime("HKEY_LOCAL_MACHINE\\" + reghive + "\\" + deviceClass + "\\" + deviceinstance + "\\Device Parameters\\Partmgr");
                                                    DateTime utc = dTime.ToUniversalTime();
                                                    string serialnumber = deviceinstance.Substring(0, deviceinstance.LastIndexOf('&'));
                                                    string drive = mountedDevices(deviceinstance, hive);
                                                    string nl = Environment.NewLine;
                                                    if (!reghive.Contains("OLD"))
                                                    {
                                                        source = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\USBSTOR" + nl + @"HKEY_LOCAL_MACHINE\SYSTEM\MountedDevices";
                                                    }
                                                    else
                                                    {
                                                        source = @"Windows.old - HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\USBSTOR" + nl + @"HKEY_LOCAL_MACHINE\SYSTEM\MountedDevices";
                                                    }
                                                    //device params
                                                    using (RegistryKey key = subkey.OpenSubKey(deviceinstance))
                                                    {
                                                        if (key != null)
                                                        {
                                                            var friendlyname = Convert.ToString(key.GetValue("FriendlyName"));
                                                            if (!string.IsNullOrEmpty(friendlyname))
                                                            {
                                                                if (ViewModel.Instance.LocalChecked)
                                                                {
                                                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => USBSTOR.Add(new USBSTORModel() { DescriptionUSBSTOR = friendlyname, LocalTimeUSBSTOR = dTime.ToString(ViewModel.Instance.dateformat), SerialUSBSTOR = serialnumber, DriveLetterUSBSTOR = drive, SourceUSBSTOR = source })));
                                                                }
                                                                else
                                                                {
                                                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => USBSTOR.Add(new USBSTORModel() { DescriptionUSBSTOR = friendlyname, LocalTimeUSBSTOR = utc.ToString(ViewModel.Instance.dateformat), SerialUSBSTOR = serialnumber, DriveLetterUSBSTOR = drive, SourceUSBSTOR = source })));
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (rkey is null)
                                                {
                                                    // Neither Imapi nor Partmgr exists, so the Device
                                                    // Parameters key's own last write time is used; if
                                                    // that key is also missing, whatever happens in the
                                                    // time lookup decides whether the instance is
                                                    // skipped by the catch.
                                                    DateTime dTime = Reg.GetRegKeyLastWriteTime("HKEY_LOCAL_MACHINE\\" + reghive + "\\" + deviceClass + "\\" + deviceinstance + "\\Device Parameters");
                                                    DateTime utc = dTime.ToUniversalTime();
                                                    string serialnumber = deviceinstance.Substring(0, deviceinstance.LastIndexOf('&'));
                                                    string drive = mountedDevices(deviceinstance, hive);
                                                    string nl = Environment.NewLine;
                                                    if (!reghive.Contains("OLD"))
                                                    {
                                                        source = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\USBSTOR" + nl + @"HKEY_LOCAL_MACHINE\SYSTEM\MountedDevices";
                                                    }
                                                    else
                                                    {
                                                        source = @"Windows.old - HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\USBSTOR" + nl + @"HKEY_LOCAL_MACHINE\SYSTEM\MountedDevices";
                                                    }
                                                    //device params
                                                    using (RegistryKey key = subkey.OpenSubKey(deviceinstance))
                                                    {
                                                        if (key != null)
                                                        {
                                                            var friendlyname = Convert.ToString(key.GetValue("FriendlyName"));
                                                            if (!string.IsNullOrEmpty(friendlyname))
                                                            {
                                                                if (ViewModel.Instance.LocalChecked)
                                                                {
                                                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => USBSTOR.Add(new USBSTORModel() { DescriptionUSBSTOR = friendlyname, LocalTimeUSBSTOR = dTime.ToString(ViewModel.Instance.dateformat), SerialUSBSTOR = serialnumber, DriveLetterUSBSTOR = drive, SourceUSBSTOR = source })));
                                                                }
                                                                else
                                                                {
                                                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => USBSTOR.Add(new USBSTORModel() { DescriptionUSBSTOR = friendlyname, LocalTimeUSBSTOR = utc.ToString(ViewModel.Instance.dateformat), SerialUSBSTOR = serialnumber, DriveLetterUSBSTOR = drive, SourceUSBSTOR = source })));
                                                                }
                                                            }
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

        }

        /// <summary>
        /// Returns the drive name of the first MountedDevices value that decodes to serialstring,
        /// or null if none matches or the key is missing.
        /// </summary>
        private string mountedDevices(string serialstring, string hive)
        {
            // Opened again on every call, so the value list is rescanned once for each device
            // instance that reaches this lookup.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(hive))
            {
                if (key != null)
                foreach (string name in key.GetValueNames())
                {
                    // Only values whose names contain "\DosDevices\" and hold binary data are
                    // decoded; other names and kinds are never compared.
                    if (name.Contains("\\DosDevices\\") && key.GetValueKind(name) == RegistryValueKind.Binary)
                    {
                        try
                        {
                            // BitConverter gives dash-separated hex and the dashes are removed, so
                            // bytes 41 00 become "4100"; the "23" searches below run on this text
                            // and can match at any character offset.
                            string reg = Regex.Replace(BitConverter.ToString((byte[])key.GetValue(name)), "-", "");
                            try
                            {
                                // The drive's device text is the hex between the last two "23"
                                // pairs, the '#' marks. For "AA230041004200230BB", beforelasthash
                                // is "AA230041004200", the +4 skips the "23" and the byte after
                                // it, leaving "41004200".
                                // That is bytes 41 00 42 00, which little-endian UTF-16 reads as
                                // "AB".
                                string beforelasthash = reg.Substring(0, reg.LastIndexOf("23"));

                                // If no "23" was found above, Substring(0, -1) throws and the
                                // value is skipped; if only one was found, this LastIndexOf
                                // returns -1 and the slice starts at index 3.
                                byte[] instancebytes = StringToByteArray(beforelasthash.Substring(beforelasthash.LastIndexOf("23") + 4));
                                // The "utf-16" encoding reads bytes little-endian, two per
                                // character, matching the example in the comment above.
                                string instance = System.Text.Encoding.GetEncoding("utf-16").GetString(instancebytes);

                                // Plain string equality, ordinal and case-sensitive, so the
                                // decoded text must equal the instance name exactly; the first
                                // matching value in GetValueNames order wins.
                                if (serialstring == instance)
                                {
                                    // Keeps the text after the last backslash, so a value named
                                    // "\DosDevices\E:" gives "E:".
                                    return name.Substring(name.LastIndexOf("\\") + 1);
                                }

                            }
                            catch
                            {

                            }

                        }
                        catch
                        {
                        }
                    }
                }
                // Reached when no value matched, every candidate threw, or the key could not be
                // opened.
                return null;
            }
        }

        /// <summary>
        /// Converts a string of hex digit pairs into bytes, for example "4100" into { 0x41, 0x00 }.
        /// Callers must pass an even-length string of hex digits.
        /// </summary>
        public static byte[] StringToByteArray(string hexstring)
        {
            // Length / 2 rounds down, so "410" gets a one-byte array; the loop then reaches index
            // 2, Substring(2, 2) throws, and the caller's catch decides what follows.
            byte[] bytearray = new byte[hexstring.Length / 2];
            int j = 0;
            int x = 0;
            while (j < hexstring.Length)
            {
                // Convert.ToByte with base 16 reads the two digits as one byte and throws
                // FormatException on a non-hex character.
                bytearray[x] = Convert.ToByte(hexstring.Substring(j, 2), 16);
                j = j + 2;
                x++;
            }

            return bytearray;
        }
    }
}
