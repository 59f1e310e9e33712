/*
 * Holds five string values for one record as bindable properties. Each setter writes its field and
 * then calls the inherited OnPropertyChanged with the property name. Every field starts as "", and
 * no value is parsed or checked.
 */
using USBFT.ViewModel;

namespace USBFT.Model
{
    public class WPDModel : ViewModelBase
    {
        private string _description = string.Empty;
        public string DescriptionWPD
        {
            get
            { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("DescriptionWPD");
            }
        }

        private string _connectiondate = string.Empty;
        public string ConnectionDateWPD
        {
            get
            { return _connectiondate; }
            set
            {
                _connectiondate = value;
                // The notification string must match the property name, because a mismatch still
                // compiles.
                OnPropertyChanged("ConnectionDateWPD");
            }
        }

        private string _serial = string.Empty;
        public string SerialWPD
        {
            get
            { return _serial; }
            set
            {
                _serial = value;
                OnPropertyChanged("SerialWPD");
            }
        }

        /// <summary>
        /// The field name differs from the property name; only the property name is sent in the
        /// notification.
        /// </summary>
        private string _friendlyname = string.Empty;
        public string NameWPD
        {
            get
            { return _friendlyname; }
            set
            {
                _friendlyname = value;
                OnPropertyChanged("NameWPD");
            }
        }

        private string _source = string.Empty;
        public string SourceWPD
        {
            get { return _source; }
            set
            {
                _source = value;
                OnPropertyChanged("SourceWPD");
            }
        }
    }
}
