using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace Ixnerix.Shared
{
	/// <summary>
	/// The error report that both programs write when they stop on an error, for the user to send
	/// to support.
	/// </summary>
	internal static class ErrorReport
	{
		/// <summary>
		/// Writes the report into the user's documents folder and tells the user where it is.
		/// </summary>
		internal static void Write(string program, Exception exception)
		{
			string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
				string.Format("{0} error report {1:yyyyMMdd-HHmmss}.txt", program, DateTime.Now));

			File.WriteAllText(path, string.Format("{0} {1}\r\nDate: {2:s}\r\nOS: {3}\r\nCLR: {4}\r\n\r\n{5}",
				program, Assembly.GetEntryAssembly() == null ? string.Empty : Assembly.GetEntryAssembly().GetName().Version.ToString(),
				DateTime.Now, Environment.OSVersion, Environment.Version, exception));

			MessageBox.Show(program + " has stopped because of an error. A report has been written to:\r\n" + path + "\r\nPlease send it to Ixnerix Software support.",
				program, MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}
}
