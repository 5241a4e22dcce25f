using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Ixnerix.Shared;

namespace Ixnerix.reView
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// The arguments the program was started with.
		/// </summary>
		public static string[] CommandLineArguments { get; private set; }

		/// <summary>
		/// Folder of this program under the temp folder, where attachments are written to be opened
		/// or dragged out.
		/// </summary>
		public static string AttachmentPreviewFolder { get; private set; }

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			CommandLineArguments = e.Args;
			AttachmentPreviewFolder = Path.Combine(Path.GetTempPath(), "reView");
			Directory.CreateDirectory(AttachmentPreviewFolder);
		}

		/// <summary>
		/// Writes the error report that the licence error promises, tells the user where it is and
		/// ends the program.
		/// </summary>
		private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			string report = ErrorReport.Write("reView", e.Exception);
			MessageBox.Show("reView has stopped because of an error. A report has been written to:\r\n" + report + "\r\nPlease send it to Ixnerix Software support.",
				"reView", MessageBoxButton.OK, MessageBoxImage.Error);

			e.Handled = true;
			Shutdown(-1);
		}
	}
}
