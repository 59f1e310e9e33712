/*
 * Holds eight string values for one record as bindable properties. Each field starts as "", and
 * each setter assigns its field and then calls the inherited OnPropertyChanged with its own
 * property name. No parsing is done, so dates, times, status and IDs are kept as the exact text
 * they were given. There is no equality check, so every set raises a notification, even one that
 * writes the same value again.
 */
using USBFT.ViewModel;

namespace USBFT.Model
{
   public class Win7ELModel : ViewModelBase
    {
        private string _description = string.Empty;
        public string DescriptionWin7
        {
            get
            { return _description; }
            set
            {
                _description = value;
                // The name literal must be kept equal to the property name by hand.
                OnPropertyChanged("DescriptionWin7");
            }
        }

        private string _date = string.Empty;
        /// <summary>
        /// Held as text; whoever sets it chooses the format.
        /// </summary>
        public string DateWin7
        {
            get
            { return _date; }
            set
            {
                _date = value;
                OnPropertyChanged("DateWin7");
            }
        }

        private string _connectionstatus = string.Empty;
        /// <summary>
        /// Any text is accepted, because no set of allowed statuses is enforced.
        /// </summary>
        public string ConnectionStatusWin7
        {
            get
            { return _connectionstatus; }
            set
            {
                _connectionstatus = value;
                OnPropertyChanged("ConnectionStatusWin7");
            }
        }

        private string _livetime = string.Empty;
        public string LiveTimeWin7
        {
            get
            { return _livetime; }
            set
            {
                _livetime = value;
                OnPropertyChanged("LiveTimeWin7");
            }
        }

        private string _serial = string.Empty;
        public string SerialWin7
        {
            get { return _serial; }
            set
            {
                _serial = value;
                OnPropertyChanged("SerialWin7");
            }
        }

        private string _computername = string.Empty;
        public string ComputerNameWin7
        {
            get { return _computername; }
            set
            {
                _computername = value;
                OnPropertyChanged("ComputerNameWin7");
            }
        }

        private string _eventid = string.Empty;
        /// <summary>
        /// Stored as a string rather than a number.
        /// </summary>
        public string EventIDWin7
        {
            get
            { return _eventid; }
            set
            {
                _eventid = value;
                OnPropertyChanged("EventIDWin7");
            }
        }

        private string _source = string.Empty;
        public string SourceWin7
        {
            get
            { return _source; }
            set
            {
                _source = value;
                OnPropertyChanged("SourceWin7");
            }
        }
    }
}
