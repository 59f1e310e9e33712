/*
 * Holds five string values for one record as bindable properties. Each field starts empty, and
 * each setter assigns the value and then calls the inherited OnPropertyChanged with the property's
 * name. No checks are made, so labels, drive letters, times and types are kept as given.
 */
using USBFT.ViewModel;

namespace USBFT.Model
{
  public class VolumeInfoCacheModel : ViewModelBase
    {
        private string _volumelabelvic = string.Empty;
        public string VolumeLabelVIC
        {
            get
            { return _volumelabelvic; }
            // There is no equality check, so the notification fires on every assignment.
            set
            {
                _volumelabelvic = value;
                // The name literal has to follow any rename of the property by hand.
                OnPropertyChanged("VolumeLabelVIC");
            }
        }

        private string _drivelettervic = string.Empty;
        public string DriveLetterVIC
        {
            get
            { return _drivelettervic; }
            set
            {
                _drivelettervic = value;
                OnPropertyChanged("DriveLetterVIC");
            }
        }

        private string _localtimevic = string.Empty;
        public string LocalTimeVIC
        {
            get
            { return _localtimevic; }
            set
            {
                _localtimevic = value;
                OnPropertyChanged("LocalTimeVIC");
            }
        }

        private string _drivetypevic = string.Empty;
        /// <summary>
        /// Stored as text rather than an enum, so any value is accepted.
        /// </summary>
        public string DriveTypeVIC
        {
            get
            { return _drivetypevic; }
            set
            {
                _drivetypevic = value;
                OnPropertyChanged("DriveTypeVIC");
            }
        }
        private string _sourcevic = string.Empty;
        public string SourceVIC
        {
            get { return _sourcevic; }
            set
            {
                _sourcevic = value;
                OnPropertyChanged("SourceVIC");
            }
        }
    }
}
