/*
 * Holds five string values for one record as bindable properties. Each setter stores its value and
 * then calls the inherited OnPropertyChanged with that property's name, and every field begins as
 * "". Values are not validated, so the date property takes any text.
 */
using USBFT.ViewModel;

namespace USBFT.Model
{
    public class WPDBUSENUMModel : ViewModelBase
    {
        private string _descriptionenum = string.Empty;
        public string DescriptionEnum
        {
            get
            { return _descriptionenum; }
            set
            {
                _descriptionenum = value;
                // The literal must stay identical to the property name, because a mismatch is not
                // caught at build time.
                OnPropertyChanged("DescriptionEnum");
            }
        }

        private string _mfgenum = string.Empty;
        public string MFGEnum
        {
            get
            { return _mfgenum; }
            set
            {
                _mfgenum = value;
                OnPropertyChanged("MFGEnum");
            }
        }

        private string _friendlynameenum = string.Empty;
        public string FriendlyNameEnum
        {
            get
            { return _friendlynameenum; }
            set
            {
                _friendlynameenum = value;
                OnPropertyChanged("FriendlyNameEnum");
            }
        }

        private string _lastmodifieddateenum = string.Empty;
        /// <summary>
        /// Stored as a string; no date format is imposed.
        /// </summary>
        public string LastModifiedDateEnum
        {
            get
            { return _lastmodifieddateenum; }
            set
            {
                _lastmodifieddateenum = value;
                OnPropertyChanged("LastModifiedDateEnum");
            }
        }

        private string _sourceenum = string.Empty;
        public string SourceEnum
        {
            get
            { return _sourceenum; }
            // Notifies even when the assigned value is unchanged.
            set
            {
                _sourceenum = value;
                OnPropertyChanged("SourceEnum");
            }
        }
    }
}
