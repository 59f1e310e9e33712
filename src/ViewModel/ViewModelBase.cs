using System.ComponentModel;

namespace USBFT.ViewModel
{
    //base class for ViewModels, implements INotifyPropertyChanged for the UI
    public class ViewModelBase : INotifyPropertyChanged
    {
        //used to update the UI with property changes
        public void OnPropertyChanged(string name)
        {
            // With no subscribers the event field is null, so raising it unchecked would throw.
            if(PropertyChanged != null)
            {
                //send property changed notification to the UI
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
