/*
 * Holds five string values for one record as bindable properties. Each setter stores the value and
 * then calls the inherited OnPropertyChanged with that property's name. Fields start as "", and
 * the cryptography namespace imported above is not used by any member.
 */
using System.Security.Cryptography;
using USBFT.ViewModel;

namespace USBFT.Model
{
   public class MountPoints2Model : ViewModelBase
    {
        private string _sid = string.Empty;
        public string SIDMP2
        {
            get
            { return _sid; }
            // Notifies on every assignment, including one that repeats the current value.
            set
            {
                _sid = value;
                // This literal must be kept equal to the property name by hand.
                OnPropertyChanged("SIDMP2");
            }
        }

        private string _userprofile = string.Empty;
        public string UserProfileMP2
        {
            get { return _userprofile; }
            set
            {
                _userprofile = value;
                OnPropertyChanged("UserProfileMP2");
            }
        }

        private string _volumeguid = string.Empty;
        public string VolumeGuidMP2
        {
            get
            { return _volumeguid; }
            set
            {
                _volumeguid = value;
                OnPropertyChanged("VolumeGuidMP2");
            }
        }

        private string _lastmodified = string.Empty;
        /// <summary>
        /// The value is plain text, so any date formatting is up to whoever sets it.
        /// </summary>
        public string LastModifiedMP2
        {
            get { return _lastmodified; }
            set
            {
                _lastmodified = value;
                OnPropertyChanged("LastModifiedMP2");
            }
        }

        private string _source = string.Empty;
        public string SourceMP2
        {
            get { return _source; }
            set
            {
                _source = value;
                OnPropertyChanged("SourceMP2");
            }
        }
    }
}
