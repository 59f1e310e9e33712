/*
 * Holds five string values for one record as bindable properties. Each setter assigns its field
 * and then calls the inherited OnPropertyChanged with the property name, so every assignment, even
 * one that repeats the current value, is announced. Values start as "" and are never parsed.
 */
using USBFT.ViewModel;

namespace USBFT.Model
{
    public class SetupapiModel : ViewModelBase
    {
        private string _description = string.Empty;
        public string DescriptionSetup
        {
            get
            { return _description; }
            set
            {
                _description = value;
                // The literal must be renamed together with the property, because nothing ties the
                // two together at compile time.
                OnPropertyChanged("DescriptionSetup");
            }
        }

        /// <summary>
        /// Held as text, so no date or time format is enforced.
        /// </summary>
        private string _connection = string.Empty;
        public string ConnectionSetup
        {
            get { return _connection; }
            set
            {
                _connection = value;
                OnPropertyChanged("ConnectionSetup");
            }
        }

        private string _removal = string.Empty;
        public string RemovalSetup
        {
            get
            { return _removal; }
            set
            {
                _removal = value;
                OnPropertyChanged("RemovalSetup");
            }
        }

        private string _serial = string.Empty;
        public string SerialSetup
        {
            get { return _serial; }
            set
            {
                _serial = value;
                OnPropertyChanged("SerialSetup");
            }
        }

        private string _source = string.Empty;
        public string SourceSetup
        {
            get { return _source; }
            set
            {
                _source = value;
                OnPropertyChanged("SourceSetup");
            }
        }
    }
}
