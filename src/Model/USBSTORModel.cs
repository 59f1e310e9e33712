/*
 * Holds five string values for one record as bindable properties, each starting as an empty
 * string. Setting a property stores the text and then calls the inherited OnPropertyChanged with
 * the property's name. No conversion happens, so times and drive letters stay exactly as they were
 * assigned.
 */
using USBFT.ViewModel;

namespace USBFT.Model
{
   public class USBSTORModel : ViewModelBase
    {
        private string _descriptionusbstor = string.Empty;
        public string DescriptionUSBSTOR
        {
            get
            { return _descriptionusbstor; }
            set
            {
                _descriptionusbstor = value;
                // The notification name must match the property name exactly; a typo still
                // compiles.
                OnPropertyChanged("DescriptionUSBSTOR");
            }
        }

        private string _sourceusbstor = string.Empty;
        public string SourceUSBSTOR
        {
            get { return _sourceusbstor; }
            set
            {
                _sourceusbstor = value;
                OnPropertyChanged("SourceUSBSTOR");
            }
        }

        private string _localtimeusbstor = string.Empty;
        /// <summary>
        /// Kept as a string, so whoever sets it decides the time format.
        /// </summary>
        public string LocalTimeUSBSTOR
        {
            get
            { return _localtimeusbstor; }
            set
            {
                _localtimeusbstor = value;
                OnPropertyChanged("LocalTimeUSBSTOR");
            }
        }

        private string _serialusbstor = string.Empty;
        public string SerialUSBSTOR
        {
            get { return _serialusbstor; }
            set
            {
                _serialusbstor = value;
                OnPropertyChanged("SerialUSBSTOR");
            }
        }

        private string _driveletterusbstor = string.Empty;
        /// <summary>
        /// Nothing restricts the value to one letter; any text is stored.
        /// </summary>
        public string DriveLetterUSBSTOR
        {
            get
            { return _driveletterusbstor; }
            set
            {
                _driveletterusbstor = value;
                OnPropertyChanged("DriveLetterUSBSTOR");
            }
        }
    }
}
