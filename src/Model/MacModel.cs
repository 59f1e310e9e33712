/*
 * Holds six string values for one record as bindable properties. Each field starts empty, and each
 * setter assigns the value and then calls the inherited OnPropertyChanged with the matching
 * property name, so listeners hear of every assignment. No parsing or checking is done on any
 * value.
 */
using USBFT.ViewModel;

namespace USBFT.Model
{
   public class MacModel : ViewModelBase
    {
        private string _hostname = string.Empty;
        public string HostNameMac
        {
            get
            { return _hostname; }
            // Raises the notification on every set, whether or not the value changed.
            set
            {
                _hostname = value;
                // The name string must match the property name, because nothing verifies it at
                // compile time.
                OnPropertyChanged("HostNameMac");
            }
        }

        private string _date = string.Empty;
        public string DateMac
        {
            get { return _date; }
            set
            {
                _date = value;
                OnPropertyChanged("DateMac");
            }
        }

        private string _serial = string.Empty;
        public string SerialMac
        {
            get { return _serial; }
            set
            {
                _serial = value;
                OnPropertyChanged("SerialMac");
            }
        }

        private string _vendorid = string.Empty;
        public string VendorIDMac
        {
            get
            { return _vendorid; }
            set
            {
                _vendorid = value;
                OnPropertyChanged("VendorIDMac");
            }
        }

        private string _productid = string.Empty;
        public string ProductIDMac
        {
            get { return _productid; }
            set
            {
                _productid = value;
                OnPropertyChanged("ProductIDMac");
            }
        }

        /// <summary>
        /// The field name differs from the property name; only the property name is sent in the
        /// notification.
        /// </summary>
        private string _devicereleasenumber = string.Empty;
        public string DeviceReleaseMac
        {
            get { return _devicereleasenumber; }
            set
            {
                _devicereleasenumber = value;
                OnPropertyChanged("DeviceReleaseMac");
            }
        }
    }
}
