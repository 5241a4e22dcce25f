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
		/// Writes the error report that the licence error promises, and ends the program.
		/// </summary>
		private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			ErrorReport.Write("reView", e.Exception);

			e.Handled = true;
			Shutdown(-1);
		}
	}
}
