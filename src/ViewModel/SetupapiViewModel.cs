/*
 * Fills the Setup list with USB storage connection and removal times. For each binary value whose
 * name contains \Volume under a given HKLM key, it decodes the data as UTF-16 text. When that text
 * holds USBSTOR, it cuts out a serial and a vendor-product description. It then searches one
 * setupapi log for lines carrying that serial and reads the section start time from the following
 * line. The first log path is used when that file exists, otherwise the second. Rows are queued on
 * the UI dispatcher after a queued reset, as local or UTC text depending on LocalChecked.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using USBFT.Model;
using USBFT.ViewModel;
using USBFT.Commands;

namespace USBFT.ViewModel
{
    // ListView setupapi
    public class SetupapiViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field; it is null until the queued reset has run.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<SetupapiModel> setup;
        /// <summary>
        /// The setter raises PropertyChanged so the view picks up the new collection each scan
        /// creates.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<SetupapiModel> Setup
        {
            get
            {
                return setup;
            }
            set
            {
                setup = value;
                OnPropertyChanged("Setup");
            }
        }
        /// <summary>
        /// api is a HKLM subkey path, and a name containing OLD selects the Windows.old labels for
        /// the source column. log and xplog are file paths that are read directly. The source
        /// column shows only fixed labels, never these paths.
        /// </summary>
        public void setUpAPI(string api, string log, string xplog)
        {
            // Declared once for the whole call and captured by every queued action. Each row
            // therefore shows the value source holds at the moment its action runs.
            string source = string.Empty;
            // Queued before any add at the same Background priority, so it runs first.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Setup = new System.Collections.ObjectModel.ObservableCollection<SetupapiModel>()));

            using (RegistryKey registry = Registry.LocalMachine.OpenSubKey(api))
            {
                if (registry != null)
                {
                    foreach (string volume in registry.GetValueNames())
                    {
                        // Both conditions must hold. Values of other kinds are skipped before the
                        // byte-array cast.
                        if (volume.Contains("\\Volume") && registry.GetValueKind(volume) == RegistryValueKind.Binary)

                        {
                            // Any exception while decoding or searching the log for this value
                            // ends work on that value only, through the empty catch. Examples are
                            // a failed substring, a failed DateTime.Parse or a null next line.
                            try
                            {
                                // The hex round trip gives back the same bytes as the stored
                                // value. Those bytes are then read as UTF-16 little-endian text.
                                byte[] ba = StringToByteArray(Regex.Replace(BitConverter.ToString((byte[])registry.GetValue(volume)), "-", ""));
                                string cv = Encoding.GetEncoding("utf-16").GetString(ba);
                                if (cv.Contains("USBSTOR"))
                                {
                                    // Worked through text ending in
                                    // #USBSTOR#Disk&Ven_Gen&Prod_Stick&Rev_1#AB12&0#{g}. The cut
                                    // stops two characters before the last #, dropping &0#{g} and
                                    // leaving text ending in Rev_1#AB12.
                                    string bc = cv.Substring(0, cv.LastIndexOf('#') - 2);
                                    // Text after the remaining last #, AB12 in the example. The
                                    // log search compares it case-insensitively.
                                    string serial = bc.Substring(bc.LastIndexOf('#') + 1);
                                    // Drops the last &-part, leaving text ending in
                                    // Disk&Ven_Gen&Prod_Stick.
                                    string cvn = bc.Substring(0, bc.LastIndexOf('&'));
                                    // Skips Ven and the one character after it, then turns
                                    // underscores into spaces, giving Gen&Prod Stick.
                                    string cvn0 = (Regex.Replace(cvn.Substring(cvn.LastIndexOf("Ven") + 4), "_", " "));
                                    // Removing &Prod leaves Gen Stick.
                                    var description = Regex.Replace(cvn0, "&Prod", "");

                                    // CLog
                                    if (System.IO.File.Exists(log))
                                    {
                                        // Label only: the current log location, or its Windows.old
                                        // counterpart when api contains OLD.
                                        if (!api.Contains("OLD"))
                                        { source = @"C:\Windows\inf\setupapi.dev.log"; }
                                        else { source = @"Windows.old\Windows\inf\setupapi.dev.log"; }
                                        string line;
                                        // The log is read again from the start for every registry
                                        // value that holds USBSTOR.
                                        using (StreamReader file = new StreamReader(log))
                                        while ((line = file.ReadLine()) != null)
                                        {
                                            // Connection Log
                                            if (line.ToUpper().Contains(serial.ToUpper()))
                                            {
                                                if (line.StartsWith(">>>  [Device Install"))
                                                {
                                                    // The time sits on the line after the header.
                                                    // Reading it consumes that line, so it is never
                                                    // itself tested as a header.
                                                    line = file.ReadLine();
                                                    if (line.StartsWith(">>>  Section start"))
                                                    {
                                                        // Takes the text after start and one separating
                                                        // space.
                                                        string connection = line.Substring(line.LastIndexOf("start") + 6);

                                                        // DateTime.Parse uses the current culture. The
                                                        // parsed value has no zone, so ToUniversalTime
                                                        // treats it as local time.
                                                        var localtime = DateTime.Parse(connection);
                                                        var utc = DateTime.Parse(connection).ToUniversalTime();

                                                        // Connection rows leave RemovalSetup empty, and each
                                                        // matching install entry adds its own row.
                                                        if (ViewModel.Instance.LocalChecked == true)
                                                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Setup.Add(new SetupapiModel { DescriptionSetup = description, ConnectionSetup = localtime.ToString(ViewModel.Instance.dateformat), RemovalSetup = "", SerialSetup = serial, SourceSetup = source }); }
                                            ));
                                        else
                                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Setup.Add(new SetupapiModel { DescriptionSetup = description, ConnectionSetup = utc.ToString(ViewModel.Instance.dateformat), RemovalSetup = "", SerialSetup = serial, SourceSetup = source }); }
                                            ));
                                            }
                                        }

                                            // Removal Log
                                            if (line.StartsWith(">>>  [Delete Device"))
                                            {
                                                line = file.ReadLine();
                                                if (line.StartsWith(">>>  Section start"))
                                                {
                                                    string connection = line.Substring(line.LastIndexOf("start") + 6);

                                                    var localtime = DateTime.Parse(connection);
                                                    var utc = DateTime.Parse(connection).ToUniversalTime();

                                                    // Removal rows leave ConnectionSetup empty.
                                                    if (ViewModel.Instance.LocalChecked == true)
                                                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Setup.Add(new SetupapiModel { DescriptionSetup = description, ConnectionSetup = "", RemovalSetup = localtime.ToString(ViewModel.Instance.dateformat), SerialSetup = serial, SourceSetup = source }); }
                                        ));
                                    else
                                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Setup.Add(new SetupapiModel { DescriptionSetup = description, ConnectionSetup = "", RemovalSetup = utc.ToString(ViewModel.Instance.dateformat), SerialSetup = serial, SourceSetup = source }); }
                                        ));
                                                // Stops reading this log after the first removal
                                                // entry found. Install or delete entries later in
                                                // the file add no rows for this value.
                                                break;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Xp log
                                else if (System.IO.File.Exists(xplog))
                                {
                                    // Fallback used only when the first log is missing; the labels
                                    // name the older log location.
                                    if (!api.Contains("OLD"))
                                    { source = @"C:\Windows\setupapi.log"; }
                                    else { source = @"Windows.old\Windows\setupapi.log"; }
                                    string line;
                                    // Same header rules, next-line time rule and stop after the
                                    // first removal as for the first log.
                                    using (StreamReader file = new StreamReader(xplog))
                                    while ((line = file.ReadLine()) != null)
                                    {
                                        // Connection Log
                                        if (line.ToUpper().Contains(serial.ToUpper()))
                                        {
                                            if (line.StartsWith(">>>  [Device Install"))
                                            {
                                                line = file.ReadLine();
                                                if (line.StartsWith(">>>  Section start"))
                                                {
                                                    string connection = line.Substring(line.LastIndexOf("start") + 6);

                                                    var localtime = DateTime.Parse(connection);
                                                    var utc = DateTime.Parse(connection).ToUniversalTime();

                                                    if (ViewModel.Instance.LocalChecked == true)
                                                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Setup.Add(new SetupapiModel { DescriptionSetup = description, ConnectionSetup = localtime.ToString(ViewModel.Instance.dateformat), RemovalSetup = "", SerialSetup = serial, SourceSetup = source }); }
                                        ));
                                    else
                                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Setup.Add(new SetupapiModel { DescriptionSetup = description, ConnectionSetup = utc.ToString(ViewModel.Instance.dateformat), RemovalSetup = "", SerialSetup = serial, SourceSetup = source }); }
                                        ));
                                        }
                                    }

                                        // Removal Log
                                        if (line.StartsWith(">>>  [Delete Device"))
                                        {
                                            line = file.ReadLine();
                                            if (line.StartsWith(">>>  Section start"))
                                            {
                                                string connection = line.Substring(line.LastIndexOf("start") + 6);

                                                var localtime = DateTime.Parse(connection);
                                                var utc = DateTime.Parse(connection).ToUniversalTime();

                                                if (ViewModel.Instance.LocalChecked == true)
                                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Setup.Add(new SetupapiModel { DescriptionSetup = description, ConnectionSetup = "", RemovalSetup = localtime.ToString(ViewModel.Instance.dateformat), SerialSetup = serial, SourceSetup = source }); }
                                ));
                                else
                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Setup.Add(new SetupapiModel { DescriptionSetup = description, ConnectionSetup = "", RemovalSetup = utc.ToString(ViewModel.Instance.dateformat), SerialSetup = serial, SourceSetup = source }); }
                                ));
                                        break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                            }
                            catch { }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Turns each pair of hex digits into one byte, so 0A1F gives 0x0A and 0x1F. Convert.ToByte
        /// with base 16 accepts either letter case. Non-hex characters throw, and an odd-length
        /// string throws at its final single character because Substring runs past the end.
        /// </summary>
        public static byte[] StringToByteArray(string hexstring)
        {
            byte[] bytearray = new byte[hexstring.Length / 2];
            for (int i = 0, j = 0; i < hexstring.Length; i += 2, j++)
                bytearray[j] = System.Convert.ToByte(hexstring.Substring(i, 2), 16);
            return bytearray;
        }
    }
}
