/*
 * Holds four string values for one record as bindable properties. Every setter stores the value
 * and then calls the inherited OnPropertyChanged with the property's name. All fields begin as "".
 */
using USBFT.ViewModel;

namespace USBFT.Model
{
   public class MountedDevicesModel : ViewModelBase
    {
        private string _description = string.Empty;
        public string DescriptionMD
        {
            get
            { return _description; }
            set
            {
                _description = value;
                // The literal must track the property name, because a mismatch compiles without
                // error.
                OnPropertyChanged("DescriptionMD");
            }
        }

        private string _serial = string.Empty;
        public string SerialMD
        {
            get { return _serial; }
            set
            {
                _serial = value;
                OnPropertyChanged("SerialMD");
            }
        }

        private string _volume = string.Empty;
        /// <summary>
        /// The backing field name differs from the property name; only the property name is
        /// reported.
        /// </summary>
        public string VolumeGuidMD
        {
            get
            { return _volume; }
            set
            {
                _volume = value;
                OnPropertyChanged("VolumeGuidMD");
            }
        }

        private string _source = string.Empty;
        public string SourceMD
        {
            get { return _source; }
            set
            {
                _source = value;
                OnPropertyChanged("SourceMD");
            }
        }
    }
}
