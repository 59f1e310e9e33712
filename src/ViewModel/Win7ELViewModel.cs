/*
 * Builds a list of connect and disconnect rows for storage volumes from the
 * Microsoft-Windows-DriverFrameworks-UserMode/Operational event log. The log is read from the live
 * channel or from an .evtx file in a chosen folder, on a mounted drive, or under that drive's
 * Windows.old folder. Each of the four public methods resets Win7EL and then runs two passes over
 * the same log: ID 2003 records become "Device Connected" rows and ID 2100 records become "Device
 * Disconnected" rows. The serial and description are cut from each formatted message, and a
 * lifetime from the record XML, by character positions; a record whose text does not fit those
 * positions throws and is skipped. Every change to Win7EL is queued to the WPF dispatcher at
 * Background priority, so the list fills after a method returns. ViewModel.Instance.LocalChecked
 * and dateformat pick the time zone and format of each date.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.Text.RegularExpressions;


namespace USBFT.ViewModel
{
    /// <summary>
    /// The four public methods differ only in where the log comes from and in the source label they
    /// write; the record parsing and row building are the same in each.
    /// </summary>
    public class Win7ELViewModel : ViewModelBase
    {
        private ObservableCollection<Model.Win7ELModel> win7EL;

        /// <summary>
        /// Replaced by a new empty collection at the start of every read; bindings follow the swap
        /// through OnPropertyChanged and then see rows through the collection's own events.
        /// </summary>
        public ObservableCollection<Model.Win7ELModel> Win7EL
        {
            get { return win7EL; }
            set { win7EL = value; OnPropertyChanged("Win7EL"); }
        }

        /// <summary>
        /// Reads the running machine's log by channel name. Both passes run only if the .evtx file
        /// exists under the Windows folder, but the query itself goes through the event log service
        /// with PathType.LogName, not through that file path.
        /// </summary>
        public void connectionHistory()
        {
            // Queued before any Add at the same priority, so the empty list is in place before the
            // first row lands, and earlier results are cleared even when the log file is absent.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Win7EL = new ObservableCollection<Model.Win7ELModel>()));
            
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\System32\winevt\Logs\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx"))
            {
                EventRecord eventInstance;
                // The XPath filter makes the reader return only ID 2003 records. ReadEvent yields
                // them one at a time and returns null at the end, which stops the loop. ReadEvent
                // sits outside the try below, so an exception it raises leaves the method, though
                // the using block still disposes the reader.
                using (var elReader = new EventLogReader(new EventLogQuery("Microsoft-Windows-DriverFrameworks-UserMode/Operational",
                         PathType.LogName, "*[System[(EventID = 2003)]]")))
                while ((eventInstance = elReader.ReadEvent()) != null)
                {
                    // Everything from reading the record to queuing its row is inside this try, so
                    // a failing substring step drops just that record and the loop carries on.
                    try
                    {
                        // TimeCreated is nullable; with no value its text is empty, DateTime.Parse
                        // throws and the record is skipped. The parsed value has an unspecified
                        // kind, so ToUniversalTime treats it as local time: with a +02:00 offset,
                        // 14:00 becomes 12:00 UTC.
                        string dateCreated = eventInstance.TimeCreated.ToString();
                        DateTime dateconnectLocal = DateTime.Parse(dateCreated);
                        DateTime dateconnectUTC = DateTime.Parse(dateCreated).ToUniversalTime();
                        // The serial and description are cut from the formatted message text; the
                        // XML below is used only for the lifetime.
                        string event2003 = eventInstance.FormatDescription();
                        // MachineName is the computer recorded in the event, so the row names the
                        // machine that wrote the record, not necessarily the one running this
                        // code.
                        string machineName = eventInstance.MachineName;
                        string xml2003 = eventInstance.ToXml();
                        string source = "Microsoft-Windows-DriverFrameworks-UserMode/Operational Event Log";
                        string eventID = "2003";
                        // A record whose message lacks "VOLUME" is passed over without a row.
                        if (event2003.Contains("VOLUME"))
                        {
                            // Keeps the text before the last '#', minus the two characters just in
                            // front of it; the next line takes what follows the '#' before that.
                            // For "x#AB#SN12&0#{g}" the last '#' is at 11, the cut is "x#AB#SN12"
                            // and the serial is "SN12". A message with no '#' gives a negative
                            // length, which throws and skips the record.
                            string sSubstring = event2003.Substring(0, event2003.LastIndexOf('#') - 2);
                            string serial = sSubstring.Substring(sSubstring.LastIndexOf('#') + 1);
                            // Starts three characters after the first '?', and the next line drops
                            // everything up to the first '_' after that. For
                            // "a?bcV_AB&PROD_CD&XYZ_12" vSubstring is "V_AB&PROD_CD&XYZ_12" and
                            // vid is "AB&PROD_CD&XYZ_12".
                            string vSubstring = event2003.Substring(event2003.IndexOf('?') + 3);
                            string vid = vSubstring.Substring(vSubstring.IndexOf('_') + 1);
                            // Keeps the text before the last '_' minus its four final characters,
                            // then removes "&PROD". In "AB&PROD_CD&XYZ_12" the last '_' is at 14,
                            // so the first 10 characters "AB&PROD_CD" become "AB_CD", and the next
                            // line turns that into "AB CD". Fewer than four characters before the
                            // last '_' make the length negative, and the record is skipped.
                            string pSubstring = Regex.Replace(vid.Substring(0, vid.LastIndexOf('_') - 4), "&PROD", "");
                            string description = Regex.Replace(pSubstring, "_", " ");
                            string connection = "Device Connected";
                            string substring = "lifetime=";
                            // If "lifetime=" is missing, IndexOf gives -1 and the slice starts at
                            // position 8 of the XML instead of throwing; whether the record
                            // survives then depends on the '}' search below.
                            string timeSubstring = xml2003.Substring(xml2003.IndexOf(substring) + substring.Length);
                            // Skips the opening quote and ends at the first '}', so the lifetime
                            // is the braces and what stands between them. For "'{X}' xmlns=..."
                            // the first '}' is at 3, giving "{X}". Without a '}', Substring throws
                            // and the event is dropped.
                            string lifetime = timeSubstring.Substring(1, timeSubstring.IndexOf('}'));
                            // LocalChecked is read here on the calling thread for each record;
                            // dateformat is read only when the queued action runs.
                            if (ViewModel.Instance.LocalChecked == true)
                            {
                                // The captured locals are declared inside the loop body, so each
                                // queued Add keeps the values of its own record.
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = description,
                                        DateWin7 = dateconnectLocal.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = connection,
                                        LiveTimeWin7 = lifetime,
                                        SerialWin7 = serial,
                                        ComputerNameWin7 = machineName,
                                        EventIDWin7 = eventID,
                                        SourceWin7 = source
                                    });
                                }));
                            }

                            else
                            {
                                // Any LocalChecked value other than true shows the UTC conversion.
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = description,
                                        DateWin7 = dateconnectUTC.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = connection,
                                        LiveTimeWin7 = lifetime,
                                        SerialWin7 = serial,
                                        ComputerNameWin7 = machineName,
                                        EventIDWin7 = eventID,
                                        SourceWin7 = source
                                    });
                                }));
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Second pass over the same log, for ID 2100 records. Its Adds are queued after all of
            // the first pass's at the same priority, so disconnection rows follow every connection
            // row instead of being interleaved by time.
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\System32\winevt\Logs\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx"))
            {
                EventRecord eventInstanceDC;
                // XPath ignores the whitespace around '=', so this filter differs from the first
                // one only in the ID.
                using (var elRead = new EventLogReader(new EventLogQuery("Microsoft-Windows-DriverFrameworks-UserMode/Operational",
                         PathType.LogName, "*[System[(EventID= 2100)]]")))
                while ((eventInstanceDC = elRead.ReadEvent()) != null)
                {
                    try
                    {
                        // Dates are derived as in the first pass, and a record with an empty
                        // TimeCreated is skipped in the same way.
                        string dateCreatedDC = eventInstanceDC.TimeCreated.ToString();
                        DateTime localDateConnect = DateTime.Parse(dateCreatedDC);
                        DateTime utcDateConnect = DateTime.Parse(dateCreatedDC).ToUniversalTime();
                        string event2100 = eventInstanceDC.FormatDescription();
                        string eventLogName = eventInstanceDC.MachineName;
                        string xml2100 = eventInstanceDC.ToXml();
                        // Regex.Unescape turns "\," into ",", so this is the plain text "(27,
                        // 23)". It is matched below with string.Contains, not as a pattern.
                        string regex = Regex.Unescape(@"(27\, 23)");
                        string source = "Microsoft-Windows-DriverFrameworks-UserMode/Operational Event Log";
                        string eventIDDC = "2100";

                        // An ID 2100 record needs both "VOLUME" and "(27, 23)" in its message; any
                        // other record gives no row.
                        if (event2100.Contains("VOLUME") && event2100.Contains(regex))
                        {
                            // Uses the same slicing as the connection pass, so the same message
                            // layout is assumed and the same malformed text skips the record.
                            string sSubstringDC = event2100.Substring(0, event2100.LastIndexOf('#') - 2);
                            string serialDC = sSubstringDC.Substring(sSubstringDC.LastIndexOf('#') + 1);
                            string vSubstringDC = event2100.Substring(event2100.IndexOf('?') + 3);
                            string vidDC = vSubstringDC.Substring(vSubstringDC.IndexOf('_') + 1);
                            string pSubstringDC = Regex.Replace(vidDC.Substring(0, vidDC.LastIndexOf('_') - 4), "&PROD", "");
                            string descriptionDC = Regex.Replace(pSubstringDC, "_", " "); ;
                            string disconnection = "Device Disconnected";
                            string substringDC = "lifetime=";
                            string timeSubstringDC = xml2100.Substring(xml2100.IndexOf(substringDC) + substringDC.Length);
                            // The lifetime is cut from this record's XML exactly as for ID 2003
                            // records, braces included, so rows from both passes carry comparable
                            // values.
                            string lifetimeDC = timeSubstringDC.Substring(1, timeSubstringDC.IndexOf('}'));
                            // Time zone choice and deferred row creation work as in the first
                            // pass.
                            if (ViewModel.Instance.LocalChecked == true)
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = descriptionDC,
                                        DateWin7 = localDateConnect.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = disconnection,
                                        LiveTimeWin7 = lifetimeDC,
                                        SerialWin7 = serialDC,
                                        ComputerNameWin7 = eventLogName,
                                        EventIDWin7 = eventIDDC,
                                        SourceWin7 = source
                                    });
                                }));
                            }

                            else
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = descriptionDC,
                                        DateWin7 = utcDateConnect.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = disconnection,
                                        LiveTimeWin7 = lifetimeDC,
                                        SerialWin7 = serialDC,
                                        ComputerNameWin7 = eventLogName,
                                        EventIDWin7 = eventIDDC,
                                        SourceWin7 = source
                                    });
                                }));
                            }

                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Reads a log file from a folder instead of the live channel. Select is joined to the file
        /// name with a backslash, so it names the folder without a trailing separator: "D:\logs"
        /// opens "D:\logs\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx". If the
        /// file is missing, only the reset runs and the list ends empty.
        /// </summary>
        public void connectionHistoryOffline(string Select)
        {
            // Queued first so earlier rows are cleared whether or not the file is found.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Win7EL = new ObservableCollection<Model.Win7ELModel>()));
            if (File.Exists(Select + @"\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx"))
            {
                EventRecord eventInstance;
                // PathType.FilePath makes the reader open the file itself, so the filter and
                // record handling match connectionHistory while the data comes from the given
                // file.
                using (var elReader = new EventLogReader(new EventLogQuery((Select + @"\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx"),
                         PathType.FilePath, "*[System[(EventID = 2003)]]")))
                while ((eventInstance = elReader.ReadEvent()) != null)
                {
                    try
                    {
                        string dateCreated = eventInstance.TimeCreated.ToString();
                        DateTime localDateConnect = DateTime.Parse(dateCreated);
                        DateTime utcDateConnect = DateTime.Parse(dateCreated).ToUniversalTime();
                        string event2003 = eventInstance.FormatDescription();
                        // Taken from each record, so rows from a file written elsewhere show that
                        // other machine's name.
                        string eventLogName = eventInstance.MachineName;
                        string xml2003 = eventInstance.ToXml();
                        string source = "Microsoft-Windows-DriverFrameworks-UserMode/Operational Event Log";
                        string eventID = "2003";
                        // From here the parsing is the same as in connectionHistory, with the same
                        // worked positions and the same records skipped.
                        if (event2003.Contains("VOLUME"))
                        {
                            string sSubstring = event2003.Substring(0, event2003.LastIndexOf('#') - 2);
                            string serial = sSubstring.Substring(sSubstring.LastIndexOf('#') + 1);
                            string vSubstring = event2003.Substring(event2003.IndexOf('?') + 3);
                            string vid = vSubstring.Substring(vSubstring.IndexOf('_') + 1);
                            string pSubstring = Regex.Replace(vid.Substring(0, vid.LastIndexOf('_') - 4), "&PROD", "");
                            string description = Regex.Replace(pSubstring, "_", " ");
                            string connection = "Device Connected";
                            string substring = "lifetime=";
                            // A record without "lifetime=" or without a following '}' is dropped
                            // here, like a malformed message.
                            string timeSubstring = xml2003.Substring(xml2003.IndexOf(substring) + substring.Length);
                            string lifetime = timeSubstring.Substring(1, timeSubstring.IndexOf('}'));
                            // Each row's time zone follows LocalChecked as read while this file is
                            // parsed.
                            if (ViewModel.Instance.LocalChecked == true)
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = description,
                                        DateWin7 = localDateConnect.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = connection,
                                        LiveTimeWin7 = lifetime,
                                        SerialWin7 = serial,
                                        ComputerNameWin7 = eventLogName,
                                        EventIDWin7 = eventID,
                                        SourceWin7 = source
                                    });
                                }));
                            }

                            else
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = description,
                                        DateWin7 = utcDateConnect.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = connection,
                                        LiveTimeWin7 = lifetime,
                                        SerialWin7 = serial,
                                        ComputerNameWin7 = eventLogName,
                                        EventIDWin7 = eventID,
                                        SourceWin7 = source
                                    });
                                }));
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // The existence check is repeated before the ID 2100 pass, and the file is opened a
            // second time for it.
            if (File.Exists(Select + @"\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx"))
            {
                EventRecord eventInstanceDC;
                // Only ID 2100 records are returned from the same file.
                using (var elRead = new EventLogReader(new EventLogQuery((Select + @"\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx"),
                         PathType.FilePath, "*[System[(EventID= 2100)]]")))
                while ((eventInstanceDC = elRead.ReadEvent()) != null)
                {
                    try
                    {
                        string dateCreatedDC = eventInstanceDC.TimeCreated.ToString();
                        DateTime localDateConnect = DateTime.Parse(dateCreatedDC);
                        DateTime utcDateConnect = DateTime.Parse(dateCreatedDC).ToUniversalTime();
                        string event2100 = eventInstanceDC.FormatDescription();
                        string eventLogName = eventInstanceDC.MachineName;
                        string xml2100 = eventInstanceDC.ToXml();
                        // The literal text "(27, 23)", built in the same way as in
                        // connectionHistory.
                        string regex = Regex.Unescape(@"(27\, 23)");
                        string source = "Microsoft-Windows-DriverFrameworks-UserMode/Operational Event Log";
                        string eventIDDC = "2100";

                        // A record missing "VOLUME" or "(27, 23)" is ignored.
                        if (event2100.Contains("VOLUME") && event2100.Contains(regex))
                        {
                            // Serial and description slicing as in the other passes; a message
                            // that does not fit throws and is skipped.
                            string sSubstringDC = event2100.Substring(0, event2100.LastIndexOf('#') - 2);
                            string serialDC = sSubstringDC.Substring(sSubstringDC.LastIndexOf('#') + 1);
                            string vSubstringDC = event2100.Substring(event2100.IndexOf('?') + 3);
                            string vidDC = vSubstringDC.Substring(vSubstringDC.IndexOf('_') + 1);
                            string pSubstringDC = Regex.Replace(vidDC.Substring(0, vidDC.LastIndexOf('_') - 4), "&PROD", "");
                            string descriptionDC = Regex.Replace(pSubstringDC, "_", " "); ;
                            string disconnection = "Device Disconnected";
                            string substringDC = "lifetime=";
                            string timeSubstringDC = xml2100.Substring(xml2100.IndexOf(substringDC) + substringDC.Length);
                            // The lifetime keeps its braces, as in the connection pass.
                            string lifetimeDC = timeSubstringDC.Substring(1, timeSubstringDC.IndexOf('}'));
                            if (ViewModel.Instance.LocalChecked == true)
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = descriptionDC,
                                        DateWin7 = localDateConnect.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = disconnection,
                                        LiveTimeWin7 = lifetimeDC,
                                        SerialWin7 = serialDC,
                                        ComputerNameWin7 = eventLogName,
                                        EventIDWin7 = eventIDDC,
                                        SourceWin7 = source
                                    });
                                }));
                            }

                            else
                            {
                                // Rows in UTC are queued the same way, and dateformat is read when
                                // each one runs.
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = descriptionDC,
                                        DateWin7 = utcDateConnect.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = disconnection,
                                        LiveTimeWin7 = lifetimeDC,
                                        SerialWin7 = serialDC,
                                        ComputerNameWin7 = eventLogName,
                                        EventIDWin7 = eventIDDC,
                                        SourceWin7 = source
                                    });
                                }));
                            }
                        }
                    }

                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Reads the log from another drive's Windows folder. drive is put directly in front of
        /// "Windows\System32\...", so it must end with a separator: "E:\" gives
        /// "E:\Windows\System32\winevt\Logs\...". "E:" alone gives "E:Windows\...", which Windows
        /// resolves against that drive's current directory.
        /// </summary>
        public void connectionHistoryMountedDrive(string drive)
        {
            // Clears the list first, so a drive without the log file leaves it empty.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Win7EL = new ObservableCollection<Model.Win7ELModel>()));
            // Each pass checks the file again before opening it.
            if (File.Exists(drive + @"Windows\System32\winevt\Logs\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx"))
            {
                EventRecord eventInstance;
                // Opened as a file, so only the records inside it are read, never the running
                // machine's log.
                using (var elReader = new EventLogReader(new EventLogQuery((drive + @"Windows\System32\winevt\Logs\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx"),
                         PathType.FilePath, "*[System[(EventID = 2003)]]")))
                while ((eventInstance = elReader.ReadEvent()) != null)
                {
                    try
                    {
                        string dateCreated = eventInstance.TimeCreated.ToString();
                        DateTime localDateConnect = DateTime.Parse(dateCreated);
                        DateTime utcDateConnect = DateTime.Parse(dateCreated).ToUniversalTime();
                        string event2003 = eventInstance.FormatDescription();
                        string eventLogName = eventInstance.MachineName;
                        string xml2003 = eventInstance.ToXml();
                        string source = "Microsoft-Windows-DriverFrameworks-UserMode/Operational Event Log";
                        string eventID = "2003";
                        // Parsing and filtering match connectionHistory from here on; only the
                        // source of the records differs.
                        if (event2003.Contains("VOLUME"))
                        {
                            // Same serial slicing: the two characters before the last '#' are
                            // dropped, and the serial lies between that point and the '#' before
                            // it.
                            string sSubstring = event2003.Substring(0, event2003.LastIndexOf('#') - 2);
                            string serial = sSubstring.Substring(sSubstring.LastIndexOf('#') + 1);
                            string vSubstring = event2003.Substring(event2003.IndexOf('?') + 3);
                            string vid = vSubstring.Substring(vSubstring.IndexOf('_') + 1);
                            string pSubstring = Regex.Replace(vid.Substring(0, vid.LastIndexOf('_') - 4), "&PROD", "");
                            string description = Regex.Replace(pSubstring, "_", " ");
                            string connection = "Device Connected";
                            string substring = "lifetime=";
                            string timeSubstring = xml2003.Substring(xml2003.IndexOf(substring) + substring.Length);
                            string lifetime = timeSubstring.Substring(1, timeSubstring.IndexOf('}'));
                            if (ViewModel.Instance.LocalChecked == true)
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = description,
                                        DateWin7 = localDateConnect.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = connection,
                                        LiveTimeWin7 = lifetime,
                                        SerialWin7 = serial,
                                        ComputerNameWin7 = eventLogName,
                                        EventIDWin7 = eventID,
                                        SourceWin7 = source
                                    });
                                }));
                            }

                            else
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = description,
                                        DateWin7 = utcDateConnect.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = connection,
                                        LiveTimeWin7 = lifetime,
                                        SerialWin7 = serial,
                                        ComputerNameWin7 = eventLogName,
                                        EventIDWin7 = eventID,
                                        SourceWin7 = source
                                    });
                                }));
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // The ID 2100 pass reopens the same file, so its rows are queued after every
            // connection row.
            if (File.Exists(drive + @"Windows\System32\winevt\Logs\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx"))
            {
                EventRecord eventInstanceDC;
                using (var elRead = new EventLogReader(new EventLogQuery((drive + @"Windows\System32\winevt\Logs\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx"),
                         PathType.FilePath, "*[System[(EventID= 2100)]]")))
                while ((eventInstanceDC = elRead.ReadEvent()) != null)
                {
                    try
                    {
                        string dateCreatedDC = eventInstanceDC.TimeCreated.ToString();
                        DateTime localDateConnect = DateTime.Parse(dateCreatedDC);
                        DateTime utcDateConnect = DateTime.Parse(dateCreatedDC).ToUniversalTime();
                        string event2100 = eventInstanceDC.FormatDescription();
                        string eventLogName = eventInstanceDC.MachineName;
                        string xml2100 = eventInstanceDC.ToXml();
                        // Same literal "(27, 23)" text check as in the other disconnection passes.
                        string regex = Regex.Unescape(@"(27\, 23)");
                        string source = "Microsoft-Windows-DriverFrameworks-UserMode/Operational Event Log";
                        string eventIDDC = "2100";

                        // Both texts must be present in the message, or the record is skipped.
                        if (event2100.Contains("VOLUME") && event2100.Contains(regex))
                        {
                            string sSubstringDC = event2100.Substring(0, event2100.LastIndexOf('#') - 2);
                            string serialDC = sSubstringDC.Substring(sSubstringDC.LastIndexOf('#') + 1);
                            string vSubstringDC = event2100.Substring(event2100.IndexOf('?') + 3);
                            string vidDC = vSubstringDC.Substring(vSubstringDC.IndexOf('_') + 1);
                            string pSubstringDC = Regex.Replace(vidDC.Substring(0, vidDC.LastIndexOf('_') - 4), "&PROD", "");
                            string descriptionDC = Regex.Replace(pSubstringDC, "_", " "); ;
                            string disconnection = "Device Disconnected";
                            string substringDC = "lifetime=";
                            string timeSubstringDC = xml2100.Substring(xml2100.IndexOf(substringDC) + substringDC.Length);
                            // The lifetime is taken from the XML the same way, with the braces
                            // kept.
                            string lifetimeDC = timeSubstringDC.Substring(1, timeSubstringDC.IndexOf('}'));
                            if (ViewModel.Instance.LocalChecked == true)
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = descriptionDC,
                                        DateWin7 = localDateConnect.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = disconnection,
                                        LiveTimeWin7 = lifetimeDC,
                                        SerialWin7 = serialDC,
                                        ComputerNameWin7 = eventLogName,
                                        EventIDWin7 = eventIDDC,
                                        SourceWin7 = source
                                    });
                                }));
                            }

                            else
                            {
                                // Any LocalChecked value other than true gives the UTC form here
                                // too.
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = descriptionDC,
                                        DateWin7 = utcDateConnect.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = disconnection,
                                        LiveTimeWin7 = lifetimeDC,
                                        SerialWin7 = serialDC,
                                        ComputerNameWin7 = eventLogName,
                                        EventIDWin7 = eventIDDC,
                                        SourceWin7 = source
                                    });
                                }));
                            }

                        }
                    }
                    catch
                    {
                    }
                }
            }

        }

        /// <summary>
        /// Reads the log under drive's Windows.old folder; as in connectionHistoryMountedDrive,
        /// drive must end with a separator, e.g. "E:\" gives
        /// "E:\Windows.old\Windows\System32\winevt\Logs\...". Apart from that path and the source
        /// label, the passes match the other methods.
        /// </summary>
        public void connectionHistoryWindowsOld(string drive)
        {
            // Resets the list before the file check, so a drive with no Windows.old log ends with
            // an empty list.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Win7EL = new ObservableCollection<Model.Win7ELModel>()));
            // Each of the two passes runs only if this file exists.
            if (File.Exists(drive + @"Windows.old\Windows\System32\winevt\Logs\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx"))
            {
                EventRecord eventInstance;
                using (var elReader = new EventLogReader(new EventLogQuery((drive + @"Windows.old\Windows\System32\winevt\Logs\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx"),
                         PathType.FilePath, "*[System[(EventID = 2003)]]")))
                while ((eventInstance = elReader.ReadEvent()) != null)
                {
                    try
                    {
                        string dateCreated = eventInstance.TimeCreated.ToString();
                        DateTime localDateConnect = DateTime.Parse(dateCreated);
                        DateTime utcDateConnect = DateTime.Parse(dateCreated).ToUniversalTime();
                        string event2003 = eventInstance.FormatDescription();
                        string eventLogName = eventInstance.MachineName;
                        string xml2003 = eventInstance.ToXml();
                        // The "Windows.old - " prefix in the label sets these rows apart from rows
                        // read from the current system's log.
                        string source = "Windows.old - Microsoft-Windows-DriverFrameworks-UserMode/Operational Event Log";
                        string eventID = "2003";
                        // Only messages containing "VOLUME" are sliced into a row.
                        if (event2003.Contains("VOLUME"))
                        {
                            string sSubstring = event2003.Substring(0, event2003.LastIndexOf('#') - 2);
                            string serial = sSubstring.Substring(sSubstring.LastIndexOf('#') + 1);
                            string vSubstring = event2003.Substring(event2003.IndexOf('?') + 3);
                            string vid = vSubstring.Substring(vSubstring.IndexOf('_') + 1);
                            string pSubstring = Regex.Replace(vid.Substring(0, vid.LastIndexOf('_') - 4), "&PROD", "");
                            string description = Regex.Replace(pSubstring, "_", " ");
                            string connection = "Device Connected";
                            string substring = "lifetime=";
                            string timeSubstring = xml2003.Substring(xml2003.IndexOf(substring) + substring.Length);
                            // The lifetime comes from the record XML as in the other connection
                            // passes.
                            string lifetime = timeSubstring.Substring(1, timeSubstring.IndexOf('}'));
                            if (ViewModel.Instance.LocalChecked == true)
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = description,
                                        DateWin7 = localDateConnect.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = connection,
                                        LiveTimeWin7 = lifetime,
                                        SerialWin7 = serial,
                                        ComputerNameWin7 = eventLogName,
                                        EventIDWin7 = eventID,
                                        SourceWin7 = source
                                    });
                                }));
                            }

                            else
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = description,
                                        DateWin7 = utcDateConnect.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = connection,
                                        LiveTimeWin7 = lifetime,
                                        SerialWin7 = serial,
                                        ComputerNameWin7 = eventLogName,
                                        EventIDWin7 = eventID,
                                        SourceWin7 = source
                                    });
                                }));
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Second pass over the same Windows.old file, for ID 2100 records only.
            if (File.Exists(drive + @"Windows.old\Windows\System32\winevt\Logs\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx"))
            {
                EventRecord eventInstanceDC;
                using (var elRead = new EventLogReader(new EventLogQuery((drive + @"Windows.old\Windows\System32\winevt\Logs\Microsoft-Windows-DriverFrameworks-UserMode%4Operational.evtx"),
                         PathType.FilePath, "*[System[(EventID= 2100)]]")))
                while ((eventInstanceDC = elRead.ReadEvent()) != null)
                {
                    try
                    {
                        string dateCreatedDC = eventInstanceDC.TimeCreated.ToString();
                        DateTime localDateConnect = DateTime.Parse(dateCreatedDC);
                        DateTime utcDateConnect = DateTime.Parse(dateCreatedDC).ToUniversalTime();
                        string event2100 = eventInstanceDC.FormatDescription();
                        string eventLogName = eventInstanceDC.MachineName;
                        string xml2100 = eventInstanceDC.ToXml();
                        string regex = Regex.Unescape(@"(27\, 23)");
                        // Disconnection rows carry the same prefixed label as the connection rows
                        // of this method.
                        string source = "Windows.old - Microsoft-Windows-DriverFrameworks-UserMode/Operational Event Log";
                        string eventIDDC = "2100";

                        // Requires both "VOLUME" and the literal "(27, 23)" in the message.
                        if (event2100.Contains("VOLUME") && event2100.Contains(regex))
                        {
                            // Same position-based slicing; malformed text throws and the record is
                            // skipped without a row.
                            string sSubstringDC = event2100.Substring(0, event2100.LastIndexOf('#') - 2);
                            string serialDC = sSubstringDC.Substring(sSubstringDC.LastIndexOf('#') + 1);
                            string vSubstringDC = event2100.Substring(event2100.IndexOf('?') + 3);
                            string vidDC = vSubstringDC.Substring(vSubstringDC.IndexOf('_') + 1);
                            string pSubstringDC = Regex.Replace(vidDC.Substring(0, vidDC.LastIndexOf('_') - 4), "&PROD", "");
                            string descriptionDC = Regex.Replace(pSubstringDC, "_", " "); ;
                            string disconnection = "Device Disconnected";
                            string substringDC = "lifetime=";
                            string timeSubstringDC = xml2100.Substring(xml2100.IndexOf(substringDC) + substringDC.Length);
                            string lifetimeDC = timeSubstringDC.Substring(1, timeSubstringDC.IndexOf('}'));
                            if (ViewModel.Instance.LocalChecked == true)
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = descriptionDC,
                                        DateWin7 = localDateConnect.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = disconnection,
                                        LiveTimeWin7 = lifetimeDC,
                                        SerialWin7 = serialDC,
                                        ComputerNameWin7 = eventLogName,
                                        EventIDWin7 = eventIDDC,
                                        SourceWin7 = source
                                    });
                                }));
                            }

                            else
                            {
                                // UTC rows are queued the same way; no row appears until the
                                // dispatcher runs its Background queue.
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    Win7EL.Add(new Model.Win7ELModel
                                    {
                                        DescriptionWin7 = descriptionDC,
                                        DateWin7 = utcDateConnect.ToString(ViewModel.Instance.dateformat),
                                        ConnectionStatusWin7 = disconnection,
                                        LiveTimeWin7 = lifetimeDC,
                                        SerialWin7 = serialDC,
                                        ComputerNameWin7 = eventLogName,
                                        EventIDWin7 = eventIDDC,
                                        SourceWin7 = source
                                    });
                                }));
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
