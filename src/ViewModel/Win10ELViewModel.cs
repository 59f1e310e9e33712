/*
 * Reads device events from Windows event logs into an observable list of Win10ELModel rows, taking
 * the logs from the running system, a folder of .evtx files, another mounted Windows volume or
 * that volume's Windows.old folder. Each of the four loaders first queues a replacement of the
 * Win10EL collection, then runs four passes in a fixed order: events 507, 504 and 500 from the
 * Storage-ClassPnP Operational log, then event 1000 from the WPD-MTPClassDriver Operational log.
 * For each record found, vendor, model and serial are cut out of the record's XML by text search,
 * and the time is shown as local or UTC according to the shared ViewModel.Instance settings. Rows
 * reach the collection only through Dispatcher.BeginInvoke at Background priority, so they arrive
 * after the reset and in the order they were read. A record that throws while being turned into a
 * row is dropped silently, but a failure to open a log or fetch the next record leaves the method.
 */
using System;
using USBFT.Model;
using System.Diagnostics.Eventing.Reader;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Threading;

namespace USBFT.ViewModel
{
    /// <summary>
    /// Holds one list of event rows and four loaders that fill it. The loaders share every step and
    /// differ only in where the .evtx data comes from, in the Source text, and in the blank serial
    /// text they write for MTP rows.
    /// </summary>
    public class Win10ELViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing store for Win10EL. It starts null and holds a collection only after a loader's
        /// queued reset has run on the dispatcher.
        /// </summary>
        private ObservableCollection<Win10ELModel> win10EL;
        /// <summary>
        /// Rows of the current run. The loaders swap in a whole new collection instead of clearing
        /// the old one, so anything showing the rows has to follow this property's change notice,
        /// not only the old collection's own change events.
        /// </summary>
        public ObservableCollection<Win10ELModel> Win10EL
        {
            get { return win10EL; }
            // The name passed here must match the property name exactly. If the property is
            // renamed and this string is not, the notice names a property that no longer exists.
            set { win10EL = value; OnPropertyChanged("Win10EL"); }
        }

        /// <summary>
        /// Reads the running system's own logs by channel name. The method returns once all four
        /// passes have been read and their rows queued. Rows can still be arriving in Win10EL after
        /// it returns, because each add runs later on the dispatcher.
        /// </summary>
        public void Win10EventID()
        {
            // The collection is replaced, not cleared. The replacement is queued behind any adds an
            // earlier run still has pending, so those land in the old collection, not in this one.
            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Win10EL = new ObservableCollection<Win10ELModel>()));

            // First pass. The ID is pasted into the XPath filter below, so it must stay a plain
            // number; with 507 the filter reads *[System[(EventID=507)]].
            string EventID = "507";
            // The existence check looks in this system's Windows folder, while the query below
            // opens the channel by name. If the file is not there, this whole pass is skipped.
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx"))
            {
                // PathType.LogName makes the query address the registered channel, so this reads
                // the live log of the machine the program runs on. The using block disposes the
                // reader after the loop has read the last record.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery("Microsoft-Windows-Storage-ClassPnP/Operational", PathType.LogName, "*[System[(EventID=" + EventID + ")]]")))
                {
                    // ReadEvent returns null once no more matching records remain, and that ends
                    // the loop. Records come back in the log's forward order.
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        // Every step that turns one record into a row sits inside this try. A
                        // record with a missing time or unexpected XML is therefore skipped, and
                        // the loop goes on to the next record.
                        try
                        {
                            // TimeCreated is nullable. For a record without a time, the string is
                            // empty, the Parse below throws, and the empty catch drops the record.
                            string str = eventInstance.TimeCreated.ToString();
                            // The time passes through a string and back, so both values keep only
                            // the precision of the default format. Fractions of a second are lost:
                            // 10:15:07.842 becomes 10:15:07.
                            DateTime localtime = DateTime.Parse(str);
                            // The parsed value carries no time zone, and ToUniversalTime treats
                            // such a value as local. The shift therefore uses this computer's
                            // offset: 14:30 read on a UTC+2 machine gives 12:30.
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            // Taken from the record itself, so it names the computer that wrote
                            // the event.
                            string host = eventInstance.MachineName;

                            // The whole record as XML text. The three fields below are cut from it
                            // by plain string search, not by an XML parser.
                            string tmp = eventInstance.ToXml();
                            // Stored in the row as it stands. The ClassPnP passes add " Event Log"
                            // after the channel name, while the MTP pass does not.
                            string source = "Microsoft-Windows-Storage-ClassPnP/Operational Event Log";
                            string eventid = "507";
                            string vendor1 = "Vendor";
                            // Finds the first "Vendor" anywhere in the XML and starts two
                            // characters past its end, which skips the closing quote and bracket
                            // of an element written as Name='Vendor'>. If "Vendor" starts at index
                            // 100, the cut starts at 100 + 6 + 2 = 108.
                            string tmp1 = tmp.Substring(tmp.IndexOf(vendor1) + vendor1.Length + 2);
                            // The value runs up to the next '<', the start of the closing tag. If
                            // no '<' is left, IndexOf gives -1, Substring throws and the record is
                            // dropped.
                            string vendor = tmp1.Substring(0, tmp1.IndexOf('<'));
                            string model1 = "Model";
                            // Same cut for the model. IndexOf takes the first match, so text after
                            // any earlier occurrence of the word in the XML would be taken instead
                            // of the intended element.
                            string tmp2 = tmp.Substring(tmp.IndexOf(model1) + model1.Length + 2);
                            string model = tmp2.Substring(0, tmp2.IndexOf('<'));
                            string serial1 = "SerialNumber";
                            // Same cut again. "SerialNumber" is 12 characters long, so a match at
                            // index 300 starts the value at 300 + 12 + 2 = 314.
                            string tmp3 = tmp.Substring(tmp.IndexOf(serial1) + serial1.Length + 2);
                            // Only the serial is trimmed of surrounding white space. Vendor and
                            // model keep theirs, and it then appears inside the description.
                            string serial = tmp3.Substring(0, tmp3.IndexOf('<')).Trim();
                            // Joins the two with one space: vendor "ABC" and model "Disk 1" give
                            // "ABC Disk 1".
                            string description = vendor + " " + model;

                            // The time choice is read from the shared ViewModel.Instance for each
                            // record. A change made while the loop runs therefore affects only the
                            // rows read after it.
                            if (ViewModel.Instance.LocalChecked)
                            {
                                // BeginInvoke queues the add and returns at once. The lambda reads
                                // Win10EL and dateformat when it runs, not when it is queued. The
                                // locals it captures are declared inside the loop body, so each
                                // queued add keeps its own record's values.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                // UTC branch. The row is the same except that it carries the
                                // converted time, formatted with the same dateformat.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }

            // Second pass, for event 504, on the same log. The log is opened again with its own
            // filter, so every 507 row is queued before any 504 row, and the list ends up grouped
            // by event ID, not merged by time.
            string EventID1 = "504";
            // Same existence test as the first pass, run again for this pass alone.
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx"))
            {
                // Same reader setup as the first pass; only the ID in the filter differs.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery("Microsoft-Windows-Storage-ClassPnP/Operational", PathType.LogName, "*[System[(EventID=" + EventID1 + ")]]")))
                {
                    // The loop, time handling and row building below repeat the first pass step
                    // for step. A change to the field extraction has to be made in every ClassPnP
                    // copy, twelve across the four methods.
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        try
                        {
                            string str = eventInstance.TimeCreated.ToString();
                            // As in the first pass, the time loses its fractional seconds here and
                            // is later shifted by this computer's offset if UTC is chosen.
                            DateTime localtime = DateTime.Parse(str);
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            string host = eventInstance.MachineName;

                            string tmp = eventInstance.ToXml();
                            string source = "Microsoft-Windows-Storage-ClassPnP/Operational Event Log";
                            // The row's EventID text is a separate literal from EventID1, so the
                            // two have to be kept equal by hand.
                            string eventid = "504";
                            string vendor1 = "Vendor";
                            string tmp1 = tmp.Substring(tmp.IndexOf(vendor1) + vendor1.Length + 2);
                            string vendor = tmp1.Substring(0, tmp1.IndexOf('<'));
                            string model1 = "Model";
                            string tmp2 = tmp.Substring(tmp.IndexOf(model1) + model1.Length + 2);
                            string model = tmp2.Substring(0, tmp2.IndexOf('<'));
                            string serial1 = "SerialNumber";
                            string tmp3 = tmp.Substring(tmp.IndexOf(serial1) + serial1.Length + 2);
                            // Trimmed like the first pass's serial; vendor and model again are
                            // not.
                            string serial = tmp3.Substring(0, tmp3.IndexOf('<')).Trim();
                            string description = vendor + " " + model;

                            // Read again for every record, as in the first pass.
                            if (ViewModel.Instance.LocalChecked)
                            {
                                // Queued behind every add from the 507 pass, so these rows follow
                                // them in the list.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                // UTC variant of the add above; the row has the same fields apart
                                // from the time.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }

            // Third pass, for event 500, again on the ClassPnP log. Its rows follow every 504 row
            // in the list.
            string EventID2 = "500";
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx"))
            {
                // A third reader on the same channel, with the filter set to 500.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery("Microsoft-Windows-Storage-ClassPnP/Operational", PathType.LogName, "*[System[(EventID=" + EventID2 + ")]]")))
                {
                    // Ends when ReadEvent returns null, as in the earlier passes.
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        try
                        {
                            string str = eventInstance.TimeCreated.ToString();
                            DateTime localtime = DateTime.Parse(str);
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            string host = eventInstance.MachineName;

                            string tmp = eventInstance.ToXml();
                            string source = "Microsoft-Windows-Storage-ClassPnP/Operational Event Log";
                            // Must match EventID2 by hand, like the literals in the earlier
                            // passes.
                            string eventid = "500";
                            string vendor1 = "Vendor";
                            string tmp1 = tmp.Substring(tmp.IndexOf(vendor1) + vendor1.Length + 2);
                            string vendor = tmp1.Substring(0, tmp1.IndexOf('<'));
                            string model1 = "Model";
                            string tmp2 = tmp.Substring(tmp.IndexOf(model1) + model1.Length + 2);
                            string model = tmp2.Substring(0, tmp2.IndexOf('<'));
                            string serial1 = "SerialNumber";
                            string tmp3 = tmp.Substring(tmp.IndexOf(serial1) + serial1.Length + 2);
                            // The serial cut as before: the value starts 14 characters past the
                            // match and ends at the next '<'.
                            string serial = tmp3.Substring(0, tmp3.IndexOf('<')).Trim();
                            string description = vendor + " " + model;

                            if (ViewModel.Instance.LocalChecked)
                            {
                                // Local-time row, queued after all 504 rows.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                // UTC row, queued after all 504 rows.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }

            // The last pass reads a different channel, the WPD MTP class driver log, and keeps
            // event 1000 only.
            string EventID3 = "1000";
            // This pass has its own existence test on its own file. It therefore runs even when
            // the ClassPnP log is absent, and the ClassPnP passes run even when this file is
            // absent.
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\System32\\winevt\\Logs\\Microsoft-Windows-WPD-MTPClassDriver%4Operational.evtx"))
            {
                // Without braces, the using covers only the for statement that follows, so the
                // reader is disposed when the loop ends, just as in the braced passes.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery("Microsoft-Windows-WPD-MTPClassDriver/Operational", PathType.LogName, "*[System[(EventID=" + EventID3 + ")]]")))
                for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                {
                    // No XML is read in this pass, so only a missing or unparsable time can drop a
                    // record here.
                    try
                    {
                        string str = eventInstance.TimeCreated.ToString();
                        DateTime localtime = DateTime.Parse(str);
                        DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                        // As in the ClassPnP passes, this is the computer named in the record.
                        string host = eventInstance.MachineName;

                        string source = "Microsoft-Windows-WPD-MTPClassDriver/Operational";
                        string eventid = "1000";

                        // Every MTP row gets this fixed description; none of the record's own data
                        // goes into it.
                        string description = "MTP Device";

                        if (ViewModel.Instance.LocalChecked)
                        {
                            // In this method SerialNumber is the empty string, while the other
                            // three methods write a single space for MTP rows.
                            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = "", ComputerName = host, EventID = eventid, Source = source }); }));
                        }

                        else
                        {
                            // UTC variant, with the same empty serial.
                            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = "", ComputerName = host, EventID = eventid, Source = source }); }));
                        }

                    }
                    catch
                    {

                    }
                }

            }
        }

        /// <summary>
        /// Reads the logs from .evtx files in a folder. Select is joined to each file name with a
        /// backslash: "D:\\Logs" gives
        /// "D:\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx".
        /// </summary>
        public void Win10EventIDOffline(string Select)
        {
            // The collection is replaced here as in Win10EventID, behind any pending adds from an
            // earlier run.
            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Win10EL = new ObservableCollection<Win10ELModel>()));
            // Same four passes, in the same order, as Win10EventID. Only the file paths and the
            // MTP serial text differ.
            string EventID = "507";
            // The file name writes the channel's slash as %4, the form these log files take on
            // disk.
            if (File.Exists(Select + "\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx"))
            {
                // PathType.FilePath opens the file itself rather than a channel. The records can
                // therefore come from another computer, while the local or UTC conversion still
                // uses this computer's time zone.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery(Select + "\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx", PathType.FilePath, "*[System[(EventID=" + EventID + ")]]")))
                {
                    // Reads matching records from the file until ReadEvent returns null.
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        // A record that fails anywhere inside this try is skipped, as in the
                        // live-log passes.
                        try
                        {
                            string str = eventInstance.TimeCreated.ToString();
                            // String round trip as before: fractional seconds are lost, and the
                            // zone is unspecified.
                            DateTime localtime = DateTime.Parse(str);
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            // The computer named inside the file's record, which can differ from
                            // the computer running this program.
                            string host = eventInstance.MachineName;

                            string tmp = eventInstance.ToXml();
                            string source = "Microsoft-Windows-Storage-ClassPnP/Operational Event Log";
                            string eventid = "507";
                            string vendor1 = "Vendor";
                            string tmp1 = tmp.Substring(tmp.IndexOf(vendor1) + vendor1.Length + 2);
                            string vendor = tmp1.Substring(0, tmp1.IndexOf('<'));
                            string model1 = "Model";
                            string tmp2 = tmp.Substring(tmp.IndexOf(model1) + model1.Length + 2);
                            string model = tmp2.Substring(0, tmp2.IndexOf('<'));
                            string serial1 = "SerialNumber";
                            string tmp3 = tmp.Substring(tmp.IndexOf(serial1) + serial1.Length + 2);
                            string serial = tmp3.Substring(0, tmp3.IndexOf('<')).Trim();
                            // Vendor and model joined with one space, untrimmed.
                            string description = vendor + " " + model;

                            // The time choice is read for each record from ViewModel.Instance.
                            if (ViewModel.Instance.LocalChecked)
                            {
                                // Queued after the reset queued at the top of this method.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                // UTC variant of the add above.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }

            // Second file pass, for event 504. Its rows follow all 507 rows.
            string EventID1 = "504";
            // Tests the same file as the first pass.
            if (File.Exists(Select + "\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx"))
            {
                // Opens the file again with the 504 filter.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery(Select + "\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx", PathType.FilePath, "*[System[(EventID=" + EventID1 + ")]]")))
                {
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        try
                        {
                            string str = eventInstance.TimeCreated.ToString();
                            DateTime localtime = DateTime.Parse(str);
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            string host = eventInstance.MachineName;

                            string tmp = eventInstance.ToXml();
                            string source = "Microsoft-Windows-Storage-ClassPnP/Operational Event Log";
                            // Must stay equal to EventID1.
                            string eventid = "504";
                            string vendor1 = "Vendor";
                            string tmp1 = tmp.Substring(tmp.IndexOf(vendor1) + vendor1.Length + 2);
                            string vendor = tmp1.Substring(0, tmp1.IndexOf('<'));
                            string model1 = "Model";
                            string tmp2 = tmp.Substring(tmp.IndexOf(model1) + model1.Length + 2);
                            string model = tmp2.Substring(0, tmp2.IndexOf('<'));
                            string serial1 = "SerialNumber";
                            string tmp3 = tmp.Substring(tmp.IndexOf(serial1) + serial1.Length + 2);
                            // Serial trimmed; vendor and model above are not.
                            string serial = tmp3.Substring(0, tmp3.IndexOf('<')).Trim();
                            string description = vendor + " " + model;

                            if (ViewModel.Instance.LocalChecked)
                            {
                                // Local-time row, queued behind the 507 rows.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                // UTC row, queued behind the 507 rows.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }

            // Third file pass, for event 500. Its rows follow all 504 rows.
            string EventID2 = "500";
            if (File.Exists(Select + "\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx"))
            {
                // Opens the same file with the 500 filter.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery(Select + "\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx", PathType.FilePath, "*[System[(EventID=" + EventID2 + ")]]")))
                {
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        try
                        {
                            string str = eventInstance.TimeCreated.ToString();
                            DateTime localtime = DateTime.Parse(str);
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            string host = eventInstance.MachineName;

                            string tmp = eventInstance.ToXml();
                            string source = "Microsoft-Windows-Storage-ClassPnP/Operational Event Log";
                            // Must stay equal to EventID2.
                            string eventid = "500";
                            string vendor1 = "Vendor";
                            string tmp1 = tmp.Substring(tmp.IndexOf(vendor1) + vendor1.Length + 2);
                            string vendor = tmp1.Substring(0, tmp1.IndexOf('<'));
                            string model1 = "Model";
                            string tmp2 = tmp.Substring(tmp.IndexOf(model1) + model1.Length + 2);
                            string model = tmp2.Substring(0, tmp2.IndexOf('<'));
                            string serial1 = "SerialNumber";
                            string tmp3 = tmp.Substring(tmp.IndexOf(serial1) + serial1.Length + 2);
                            // As in every ClassPnP pass, a missing '<' after the match throws here
                            // and drops the record.
                            string serial = tmp3.Substring(0, tmp3.IndexOf('<')).Trim();
                            string description = vendor + " " + model;

                            if (ViewModel.Instance.LocalChecked)
                            {
                                // Local-time row for event 500.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                // UTC row for event 500.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }

            // MTP pass on the file copy of the WPD MTP class driver log.
            string EventID3 = "1000";
            // Tested separately, so the ClassPnP file and this one can each be present without the
            // other.
            if (File.Exists(Select + "\\Microsoft-Windows-WPD-MTPClassDriver%4Operational.evtx"))
            {
                // File path form of the MTP log, filtered to event 1000.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery(Select + "\\Microsoft-Windows-WPD-MTPClassDriver%4Operational.evtx", PathType.FilePath, "*[System[(EventID=" + EventID3 + ")]]")))
                {
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        try
                        {
                            string str = eventInstance.TimeCreated.ToString();
                            DateTime localtime = DateTime.Parse(str);
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            string host = eventInstance.MachineName;

                            string source = "Microsoft-Windows-WPD-MTPClassDriver/Operational";
                            string eventid = "1000";

                            // Fixed description, as in the live-log MTP pass.
                            string description = "MTP Device";

                            if (ViewModel.Instance.LocalChecked)
                            {
                                // A single space as serial here, unlike the empty string
                                // Win10EventID writes.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = " ", ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                // UTC variant, with the same single-space serial.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = " ", ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }
        }

        /// <summary>
        /// Reads the logs of a Windows installation on another volume. drive is put directly in
        /// front of "Windows\\", so it needs a trailing backslash: "E:\\" gives
        /// "E:\\Windows\\System32\\winevt\\Logs\\...", while "E:" gives "E:Windows\\...", a path
        /// relative to E:'s current folder.
        /// </summary>
        public void Win10EventIDMountedDrive(string drive)
        {
            // Queues the reset of the collection ahead of this run's rows, as the other loaders
            // do.
            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Win10EL = new ObservableCollection<Win10ELModel>()));
            // First pass on the mounted volume's ClassPnP log, in the same order as the other
            // loaders.
            string EventID = "507";
            // Tests the file at the path built from drive; if it is missing, this pass is skipped.
            if (File.Exists(drive + "Windows\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx"))
            {
                // Opened as a file, so times are converted with this computer's zone, not the zone
                // of the installation that wrote them.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery(drive + "Windows\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx", PathType.FilePath, "*[System[(EventID=" + EventID + ")]]")))
                {
                    // Reads until ReadEvent returns null.
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        try
                        {
                            string str = eventInstance.TimeCreated.ToString();
                            DateTime localtime = DateTime.Parse(str);
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            // Names the computer that wrote the event, not the one running this
                            // code.
                            string host = eventInstance.MachineName;

                            string tmp = eventInstance.ToXml();
                            string source = "Microsoft-Windows-Storage-ClassPnP/Operational Event Log";
                            string eventid = "507";
                            string vendor1 = "Vendor";
                            string tmp1 = tmp.Substring(tmp.IndexOf(vendor1) + vendor1.Length + 2);
                            string vendor = tmp1.Substring(0, tmp1.IndexOf('<'));
                            string model1 = "Model";
                            string tmp2 = tmp.Substring(tmp.IndexOf(model1) + model1.Length + 2);
                            string model = tmp2.Substring(0, tmp2.IndexOf('<'));
                            string serial1 = "SerialNumber";
                            string tmp3 = tmp.Substring(tmp.IndexOf(serial1) + serial1.Length + 2);
                            string serial = tmp3.Substring(0, tmp3.IndexOf('<')).Trim();
                            // Vendor and model joined with one space.
                            string description = vendor + " " + model;

                            if (ViewModel.Instance.LocalChecked)
                            {
                                // Local-time row, queued after this method's reset.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                // UTC row, queued after this method's reset.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }

            // Second pass, event 504, on the same file.
            string EventID1 = "504";
            if (File.Exists(drive + "Windows\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx"))
            {
                // Opens the file again with the 504 filter; its rows follow every 507 row.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery(drive + "Windows\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx", PathType.FilePath, "*[System[(EventID=" + EventID1 + ")]]")))
                {
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        try
                        {
                            string str = eventInstance.TimeCreated.ToString();
                            DateTime localtime = DateTime.Parse(str);
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            string host = eventInstance.MachineName;

                            string tmp = eventInstance.ToXml();
                            string source = "Microsoft-Windows-Storage-ClassPnP/Operational Event Log";
                            // Kept equal to EventID1 by hand.
                            string eventid = "504";
                            string vendor1 = "Vendor";
                            string tmp1 = tmp.Substring(tmp.IndexOf(vendor1) + vendor1.Length + 2);
                            string vendor = tmp1.Substring(0, tmp1.IndexOf('<'));
                            string model1 = "Model";
                            string tmp2 = tmp.Substring(tmp.IndexOf(model1) + model1.Length + 2);
                            string model = tmp2.Substring(0, tmp2.IndexOf('<'));
                            string serial1 = "SerialNumber";
                            string tmp3 = tmp.Substring(tmp.IndexOf(serial1) + serial1.Length + 2);
                            string serial = tmp3.Substring(0, tmp3.IndexOf('<')).Trim();
                            string description = vendor + " " + model;

                            if (ViewModel.Instance.LocalChecked)
                            {
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }

            // Third pass, event 500, on the same file.
            string EventID2 = "500";
            if (File.Exists(drive + "Windows\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx"))
            {
                // Reopens the file with the 500 filter.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery(drive + "Windows\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx", PathType.FilePath, "*[System[(EventID=" + EventID2 + ")]]")))
                {
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        try
                        {
                            string str = eventInstance.TimeCreated.ToString();
                            DateTime localtime = DateTime.Parse(str);
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            string host = eventInstance.MachineName;

                            string tmp = eventInstance.ToXml();
                            string source = "Microsoft-Windows-Storage-ClassPnP/Operational Event Log";
                            // Kept equal to EventID2 by hand.
                            string eventid = "500";
                            string vendor1 = "Vendor";
                            string tmp1 = tmp.Substring(tmp.IndexOf(vendor1) + vendor1.Length + 2);
                            string vendor = tmp1.Substring(0, tmp1.IndexOf('<'));
                            string model1 = "Model";
                            string tmp2 = tmp.Substring(tmp.IndexOf(model1) + model1.Length + 2);
                            string model = tmp2.Substring(0, tmp2.IndexOf('<'));
                            string serial1 = "SerialNumber";
                            string tmp3 = tmp.Substring(tmp.IndexOf(serial1) + serial1.Length + 2);
                            string serial = tmp3.Substring(0, tmp3.IndexOf('<')).Trim();
                            string description = vendor + " " + model;

                            if (ViewModel.Instance.LocalChecked)
                            {
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }

            // MTP pass on the mounted volume's WPD MTP class driver log.
            string EventID3 = "1000";
            // Tested on its own, independent of the ClassPnP file.
            if (File.Exists(drive + "Windows\\System32\\winevt\\Logs\\Microsoft-Windows-WPD-MTPClassDriver%4Operational.evtx"))
            {
                // Reads only event 1000 from that file.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery(drive + "Windows\\System32\\winevt\\Logs\\Microsoft-Windows-WPD-MTPClassDriver%4Operational.evtx", PathType.FilePath, "*[System[(EventID=" + EventID3 + ")]]")))
                {
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        try
                        {
                            string str = eventInstance.TimeCreated.ToString();
                            DateTime localtime = DateTime.Parse(str);
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            string host = eventInstance.MachineName;

                            string source = "Microsoft-Windows-WPD-MTPClassDriver/Operational";
                            string eventid = "1000";

                            // Fixed description for every MTP row.
                            string description = "MTP Device";

                            if (ViewModel.Instance.LocalChecked)
                            {
                                // The serial is a single space, as in the offline loader.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = " ", ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                // UTC variant, with the same single-space serial.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = " ", ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }
        }

        /// <summary>
        /// Reads the logs kept under Windows.old on the given volume. drive is put directly in
        /// front of "Windows.old\\", so "C:\\" gives
        /// "C:\\Windows.old\\Windows\\System32\\winevt\\Logs\\...".
        /// </summary>
        public void Win10EventIDWindowsOld(string drive)
        {
            // Queues the reset ahead of this run's rows.
            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Win10EL = new ObservableCollection<Win10ELModel>()));
            // First pass, event 507, in the same order as the other loaders.
            string EventID = "507";
            // If the Windows.old copy of the ClassPnP log is missing, the three ClassPnP passes
            // are each skipped.
            if (File.Exists(drive + "Windows.old\\Windows\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx"))
            {
                // Opened as a file; the time zone conversion uses this computer's zone.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery(drive + "Windows.old\\Windows\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx", PathType.FilePath, "*[System[(EventID=" + EventID + ")]]")))
                {
                    // Reads until ReadEvent returns null.
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        try
                        {
                            string str = eventInstance.TimeCreated.ToString();
                            DateTime localtime = DateTime.Parse(str);
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            string host = eventInstance.MachineName;

                            string tmp = eventInstance.ToXml();
                            // The "Windows.old - " prefix is the only field that marks these rows
                            // as coming from that folder rather than from a current log.
                            string source = "Windows.old - Microsoft-Windows-Storage-ClassPnP/Operational Event Log";
                            string eventid = "507";
                            string vendor1 = "Vendor";
                            string tmp1 = tmp.Substring(tmp.IndexOf(vendor1) + vendor1.Length + 2);
                            string vendor = tmp1.Substring(0, tmp1.IndexOf('<'));
                            string model1 = "Model";
                            string tmp2 = tmp.Substring(tmp.IndexOf(model1) + model1.Length + 2);
                            string model = tmp2.Substring(0, tmp2.IndexOf('<'));
                            string serial1 = "SerialNumber";
                            string tmp3 = tmp.Substring(tmp.IndexOf(serial1) + serial1.Length + 2);
                            // Trimmed serial, cut 14 characters past the first "SerialNumber".
                            string serial = tmp3.Substring(0, tmp3.IndexOf('<')).Trim();
                            string description = vendor + " " + model;

                            if (ViewModel.Instance.LocalChecked)
                            {
                                // Local-time row, queued after this method's reset.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                // UTC row, queued after this method's reset.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }

            // Second pass, event 504, on the same Windows.old file.
            string EventID1 = "504";
            if (File.Exists(drive + "Windows.old\\Windows\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx"))
            {
                // Reopens the file with the 504 filter; its rows follow every 507 row.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery(drive + "Windows.old\\Windows\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx", PathType.FilePath, "*[System[(EventID=" + EventID1 + ")]]")))
                {
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        try
                        {
                            string str = eventInstance.TimeCreated.ToString();
                            DateTime localtime = DateTime.Parse(str);
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            string host = eventInstance.MachineName;

                            string tmp = eventInstance.ToXml();
                            // Same Windows.old prefix as the first pass.
                            string source = "Windows.old - Microsoft-Windows-Storage-ClassPnP/Operational Event Log";
                            string eventid = "504";
                            string vendor1 = "Vendor";
                            string tmp1 = tmp.Substring(tmp.IndexOf(vendor1) + vendor1.Length + 2);
                            string vendor = tmp1.Substring(0, tmp1.IndexOf('<'));
                            string model1 = "Model";
                            string tmp2 = tmp.Substring(tmp.IndexOf(model1) + model1.Length + 2);
                            string model = tmp2.Substring(0, tmp2.IndexOf('<'));
                            string serial1 = "SerialNumber";
                            string tmp3 = tmp.Substring(tmp.IndexOf(serial1) + serial1.Length + 2);
                            string serial = tmp3.Substring(0, tmp3.IndexOf('<')).Trim();
                            string description = vendor + " " + model;

                            if (ViewModel.Instance.LocalChecked)
                            {
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }

            // Third pass, event 500, on the same Windows.old file.
            string EventID2 = "500";
            if (File.Exists(drive + "Windows.old\\Windows\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx"))
            {
                // Reopens the file with the 500 filter.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery(drive + "Windows.old\\Windows\\System32\\winevt\\Logs\\Microsoft-Windows-Storage-ClassPnP%4Operational.evtx", PathType.FilePath, "*[System[(EventID=" + EventID2 + ")]]")))
                {
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        try
                        {
                            string str = eventInstance.TimeCreated.ToString();
                            DateTime localtime = DateTime.Parse(str);
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            string host = eventInstance.MachineName;

                            string tmp = eventInstance.ToXml();
                            // Same Windows.old prefix, keeping these rows apart from rows of a
                            // current log.
                            string source = "Windows.old - Microsoft-Windows-Storage-ClassPnP/Operational Event Log";
                            string eventid = "500";
                            string vendor1 = "Vendor";
                            string tmp1 = tmp.Substring(tmp.IndexOf(vendor1) + vendor1.Length + 2);
                            string vendor = tmp1.Substring(0, tmp1.IndexOf('<'));
                            string model1 = "Model";
                            string tmp2 = tmp.Substring(tmp.IndexOf(model1) + model1.Length + 2);
                            string model = tmp2.Substring(0, tmp2.IndexOf('<'));
                            string serial1 = "SerialNumber";
                            string tmp3 = tmp.Substring(tmp.IndexOf(serial1) + serial1.Length + 2);
                            string serial = tmp3.Substring(0, tmp3.IndexOf('<')).Trim();
                            string description = vendor + " " + model;

                            if (ViewModel.Instance.LocalChecked)
                            {
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = serial, ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                        }
                        catch
                        {

                        }
                    }
                }

            }

            // MTP pass on the Windows.old copy of the WPD MTP class driver log.
            string EventID3 = "1000";
            // Tested on its own, so this pass runs whether or not the ClassPnP file exists.
            if (File.Exists(drive + "Windows.old\\Windows\\System32\\winevt\\Logs\\Microsoft-Windows-WPD-MTPClassDriver%4Operational.evtx"))
            {
                // Reads only event 1000 from that file.
                using (EventLogReader eventLogReader = new EventLogReader(new EventLogQuery(drive + "Windows.old\\Windows\\System32\\winevt\\Logs\\Microsoft-Windows-WPD-MTPClassDriver%4Operational.evtx", PathType.FilePath, "*[System[(EventID=" + EventID3 + ")]]")))
                {
                    for (EventRecord eventInstance = eventLogReader.ReadEvent(); null != eventInstance; eventInstance = eventLogReader.ReadEvent())
                    {
                        try
                        {
                            string str = eventInstance.TimeCreated.ToString();
                            DateTime localtime = DateTime.Parse(str);
                            DateTime utc = (DateTime.Parse(str)).ToUniversalTime();
                            string host = eventInstance.MachineName;

                            // Windows.old prefix before the MTP channel name, without the " Event
                            // Log" suffix the ClassPnP rows carry.
                            string source = "Windows.old - Microsoft-Windows-WPD-MTPClassDriver/Operational";
                            string eventid = "1000";

                            string description = "MTP Device";

                            if (ViewModel.Instance.LocalChecked)
                            {
                                // Local-time MTP row with a single-space serial.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = localtime.ToString(ViewModel.Instance.dateformat), SerialNumber = " ", ComputerName = host, EventID = eventid, Source = source }); }));
                            }

                            else
                            {
                                // UTC MTP row, the last kind of add this loader queues.
                                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { Win10EL.Add(new Win10ELModel() { Description = description, LocalTime = utc.ToString(ViewModel.Instance.dateformat), SerialNumber = " ", ComputerName = host, EventID = eventid, Source = source }); }));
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
