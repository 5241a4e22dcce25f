using System.Windows;
using System.Windows.Threading;
using Ixnerix.Shared;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The services exist before the Workspace, the first window and so the main window, loads.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Engine.Initialize();
        }

        /// <summary>
        /// Writes the error report that the licence error promises, and ends the program.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ErrorReport.Write("Breezer", e.Exception);

            e.Handled = true;
            Shutdown(-1);
        }
    }
}
