/*
 * Holds eight string values for one record as bindable properties. Each field starts as an empty
 * string, and each setter stores the new value and then calls OnPropertyChanged, inherited from
 * ViewModelBase, with the property's own name. Nothing is validated or parsed; dates, IDs and
 * serials are kept as the text they were given.
 */
using USBFT.ViewModel;

namespace USBFT.Model
{
    public class LinuxModel : ViewModelBase
    {
        /// <summary>
        /// Starts empty rather than null, so a reader sees "" until a value is assigned.
        /// </summary>
        private string _hostname = string.Empty;
        public string HostNameLinux
        {
            get
            { return _hostname; }
            // Notifies even when the new value equals the old one, since no comparison is made
            // before the call.
            set
            {
                _hostname = value;
                // This string must be changed together with the property name; nothing checks at
                // compile time that the two match.
                OnPropertyChanged("HostNameLinux");
            }
        }

        private string _manufacturer = string.Empty;
        public string ManufacturerLinux
        {
            get
            { return _manufacturer; }
            set
            {
                _manufacturer = value;
                OnPropertyChanged("ManufacturerLinux");
            }
        }

        private string _product = string.Empty;
        public string ProductLinux
        {
            get
            { return _product; }
            set
            {
                _product = value;
                OnPropertyChanged("ProductLinux");
            }
        }

        /// <summary>
        /// Stored as text, so no date format is enforced here.
        /// </summary>
        private string _date = string.Empty;
        public string DateLinux
        {
            get { return _date; }
            set
            {
                _date = value;
                OnPropertyChanged("DateLinux");
            }
        }

        private string _serial = string.Empty;
        public string SerialLinux
        {
            get { return _serial; }
            set
            {
                _serial = value;
                OnPropertyChanged("SerialLinux");
            }
        }

        private string _vendorid = string.Empty;
        public string VendorIDLinux
        {
            get
            { return _vendorid; }
            set
            {
                _vendorid = value;
                OnPropertyChanged("VendorIDLinux");
            }
        }

        private string _productid = string.Empty;
        public string ProductIDLinux
        {
            get { return _productid; }
            set
            {
                _productid = value;
                OnPropertyChanged("ProductIDLinux");
            }
        }
        private string _source = string.Empty;
        /// <summary>
        /// Like the other setters, this accepts null and passes it through unchanged.
        /// </summary>
        public string SourceLinux
        {
            get { return _source; }
            set
            {
                _source = value;
                OnPropertyChanged("SourceLinux");
            }
        }
    }
}
