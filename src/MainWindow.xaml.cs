/*
 * Opens the main window and binds its controls to the one shared ViewModel instance.
 */
using System.Windows;

namespace USBFT
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = ViewModel.ViewModel.Instance;
        }
    }
}
