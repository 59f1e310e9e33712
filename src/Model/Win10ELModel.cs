/*
 * Holds six string values for one record as bindable properties. Unlike the sibling models, the
 * property names carry no suffix. Each setter stores the value and then calls the inherited
 * OnPropertyChanged with the property name, and every field starts as "".
 */
using USBFT.ViewModel;

namespace USBFT.Model
{
  public class Win10ELModel : ViewModelBase
    {
        private string _description = string.Empty;
        public string Description
        {
            get
            { return _description; }
            set
            {
                _description = value;
                // Because the name is unsuffixed, care is needed to keep this literal and the
                // property name in step through renames.
                OnPropertyChanged("Description");
            }
        }

        private string _serialnumber = string.Empty;
        public string SerialNumber
        {
            get
            { return _serialnumber; }
            set
            {
                _serialnumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }

        private string _localtime = string.Empty;
        /// <summary>
        /// Kept as text, so no time format or time zone is enforced.
        /// </summary>
        public string LocalTime
        {
            get
            { return _localtime; }
            set
            {
                _localtime = value;
                OnPropertyChanged("LocalTime");
            }
        }

        private string _computername = string.Empty;
        public string ComputerName
        {
            get { return _computername; }
            set
            {
                _computername = value;
                OnPropertyChanged("ComputerName");
            }
        }

        private string _eventid = string.Empty;
        /// <summary>
        /// Stored as a string, not a number, so any text is accepted.
        /// </summary>
        public string EventID
        {
            get
            { return _eventid; }
            set
            {
                _eventid = value;
                OnPropertyChanged("EventID");
            }
        }

        private string _source = string.Empty;
        public string Source
        {
            get
            { return _source; }
            // Notifies on every set, with no check for an unchanged value.
            set
            {
                _source = value;
                OnPropertyChanged("Source");
            }
        }
    }
}
