using System.Windows;

namespace USBFT
{
    /// <summary>
    /// The start of the program. Embedded assemblies are resolved before the main window opens.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            Costura.AssemblyLoader.Attach();
        }
    }
}
