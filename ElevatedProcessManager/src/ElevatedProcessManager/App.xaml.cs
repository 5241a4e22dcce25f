using System.IO;
using System.Windows;

namespace Ixnerix.reView.ElevatedProcessManager
{
	/// <summary>
	/// Interaction logic for App.xaml
    /// Startup (main) class to run the application. Can parse command line arguments to register the .msg file extension.
	/// </summary>
	public partial class App : Application
    {

        /// <summary>
        /// Application startup after initialization (see app.xaml).
        /// </summary>
        /// <param name="sender">Object that has fired the event</param>
        /// <param name="e">Called method parameter</param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Get the startup parameters. If the word 'register' has been passed as argument, register the file extension. Close the application afterwards.
            string[] _args = System.Environment.GetCommandLineArgs();
            // Index 0 is the executable path, so the first real argument is at index 1; the match
            // is exact and case-sensitive.
            if (_args.Length > 1 && _args[1] == "register")
            {
                this.RegisterExtension();
            }
            // Shutting down here, before the startup URI window is shown, means the helper ends
            // whether or not registration ran.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Register the file extension .msg on the operating system if signed in with admin rights.
        /// </summary>
        private void RegisterExtension()
        {
            try
            {
                string _registerKey = ".msg";
                // Element 0 is this helper's own path; reView.exe and Mail.ico are expected in the
                // same directory.
                string _appPath = System.Environment.GetCommandLineArgs()[0];

                // The default value names the file type; writing to ClassesRoot needs
                // administrator rights, otherwise an exception leads to the error box.
                Microsoft.Win32.RegistryKey _key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(_registerKey);
                _key.SetValue("", "Microsoft Outlook e-mail file");
                _key.Close();

                _key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(_registerKey + @"\Shell\Open\command");
                // The executable path is quoted so spaces survive, and "%L" passes the clicked
                // file's long path as one argument.
                _key.SetValue("", "\"" + Path.Combine(Path.GetDirectoryName(_appPath), @"reView.exe") + "\" \"%L\"");
                _key.Close();

                _key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(_registerKey + @"\DefaultIcon");
                _key.SetValue("", Path.Combine(Path.GetDirectoryName(_appPath), @"Mail.ico"));
                _key.Close();

                MessageBox.Show("File association done.", "Ixnerix reView", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("The application can not register the *.msg file extension. reView will continue to work but you can not be able to open a Microsoft Outlook file via a double click. Please be sure you have sufficient privileges or contact the system administrator." + "\r\n\r\n" + ex.Message, "Ixnerix reView", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }
    }
}
