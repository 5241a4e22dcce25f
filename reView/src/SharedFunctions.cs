using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using Ixnerix.reView;
using Ixnerix.Shared.Licensing;
using Microsoft.Win32;

namespace Ixnerix.Shared
{
	/// <summary>
	/// reView's licence check and the message and attachment actions of the main window.
	/// </summary>
	internal static class SharedFunctions
	{
		#region Private field/s

		/// <summary>Date of the first licence check, from which the trial is counted.</summary>
		private const string TrialFileName = "reView.trial";
		private const int TrialDays = 15;

		private static LicenseStatus? licenseStatus;
		private static readonly Regex emailPattern = new Regex(@"^[^@\s;,<>]+@[^@\s;,<>]+\.[A-Za-z]{2,}$");

		#endregion

		private static Ixnerix.reView.Properties.Settings Settings
		{
			get { return Ixnerix.reView.Properties.Settings.Default; }
		}

		#region License

		/// <summary>
		/// Works out the licence status: the beta's end, then the licence file of this machine, then
		/// the trial counted from the first check.
		/// </summary>
		/// <param name="recheck">Check again even when this run has already checked.</param>
		internal static void CheckLicense(bool recheck)
		{
			if (licenseStatus.HasValue && !recheck)
				return;

			if (Settings.Beta && DateTime.Now > Settings.BetaExpirationDate)
			{
				licenseStatus = LicenseStatus.BetaExpired;
			}
			else if (LicenseFile.Exists("reView"))
			{
				licenseStatus = LicenseFile.IsGenuine("reView") ? LicenseStatus.Licensed : LicenseStatus.NotGenuine;
			}
			else
			{
				string firstCheck = SecureStorage.ReadSecureFile(TrialFileName);
				if (firstCheck.Length == 0)
				{
					firstCheck = DateTime.Now.Ticks.ToString();
					SecureStorage.WriteSecureFile(TrialFileName, firstCheck);
				}

				TimeSpan used = DateTime.Now - new DateTime(long.Parse(firstCheck));
				licenseStatus = used > TimeSpan.FromDays(TrialDays) ? LicenseStatus.Expired : LicenseStatus.Trial;
			}
		}

		/// <summary>
		/// The status of the last CheckLicense, as a LicenseStatus value.
		/// </summary>
		internal static int GetLicenseStatus()
		{
			return (int)licenseStatus.Value;
		}

		/// <summary>
		/// Query that tells the vendor's pages which product and version asks.
		/// </summary>
		internal static string GetIdentityUri()
		{
			return string.Format("?product=reView&version={0}", Assembly.GetExecutingAssembly().GetName().Version);
		}

		#endregion

		#region Messages and processes

		internal static void ShowErrorMessage(string message, string title)
		{
			MessageBox.Show(message, string.IsNullOrEmpty(title) ? Settings.ProductName : title, MessageBoxButton.OK, MessageBoxImage.Error);
		}

		internal static void ShowErrorBox(string message)
		{
			ShowErrorMessage(message, string.Empty);
		}

		/// <summary>
		/// Starts ElevatedProcessManager.exe from reView's folder, elevated, to register .msg.
		/// </summary>
		internal static void RegisterFileExtensions()
		{
			ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElevatedProcessManager.exe"), "register");
			info.Verb = "runas";
			info.UseShellExecute = true;
			try
			{
				Process.Start(info);
			}
			catch (Win32Exception ex)
			{
				// Also raised when the user declines the elevation.
				ShowErrorMessage("The *.msg file extension was not registered. " + ex.Message, string.Empty);
			}
		}

		internal static void SpawnNewInstance()
		{
			Process.Start(Assembly.GetEntryAssembly().Location);
		}

		#endregion

		#region Message actions

		/// <summary>
		/// Writes the attachment to path, or where a save dialog says when path is null, and returns
		/// the file written (empty when the dialog is cancelled).
		/// </summary>
		internal static string SaveAttachment(OutlookStorage.Attachment attachment, string path)
		{
			if (path == null)
				path = AskForSavePath(Path.GetFileName(attachment.Filename), string.Empty, "Save attachment");

			if (path.Length > 0)
				File.WriteAllBytes(path, attachment.Data);
			return path;
		}

		/// <summary>
		/// The file the user picks in a save dialog, or empty when it is cancelled.
		/// </summary>
		private static string AskForSavePath(string fileName, string filter, string title)
		{
			SaveFileDialog dialog = new SaveFileDialog() { FileName = fileName, Filter = filter, Title = title };
			return dialog.ShowDialog() == true ? dialog.FileName : string.Empty;
		}

		/// <summary>
		/// Writes every attachment into folder, or into the folder the user picks when it is null.
		/// Each name is reduced to its last segment, so nothing lands outside the folder.
		/// </summary>
		internal static void SaveAllAttachments(OutlookStorage.Message message, string folder)
		{
			if (folder == null)
			{
				using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog() { Description = "Save all attachments to" })
				{
					if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
						return;
					folder = dialog.SelectedPath;
				}
			}

			foreach (OutlookStorage.Attachment attachment in message.Attachments)
				SaveAttachment(attachment, Path.Combine(folder, Path.GetFileName(attachment.Filename)));
		}

		/// <summary>
		/// Writes the attachment into the preview folder and opens it with its program.
		/// </summary>
		internal static void OpenAttachment(OutlookStorage.Attachment attachment)
		{
			Process.Start(SaveAttachment(attachment, Path.Combine(App.AttachmentPreviewFolder, Path.GetFileName(attachment.Filename))));
		}

		/// <summary>
		/// Saves a copy of the opened .msg file where the user picks.
		/// </summary>
		internal static void Save(OutlookStorage.Message message)
		{
			string path = AskForSavePath(Path.GetFileName(message.Path), "Outlook message files (*.msg)|*.msg", "Save message");
			if (path.Length > 0)
				File.Copy(message.Path, path, true);
		}

		internal static void Reply(OutlookStorage.Message message)
		{
			SendMail(message.SenderMailAddress, message.Subject);
		}

		internal static void ReplyToAll(OutlookStorage.Message message)
		{
			SendMail(string.Join(",", new[] { message.SenderMailAddress }.Concat(message.Recipients.Select(r => r.Email))), message.Subject);
		}

		private static void SendMail(string addresses, string subject)
		{
			Process.Start("mailto:" + addresses + "?subject=" + Uri.EscapeDataString("RE: " + subject));
		}

		internal static bool IsValidEmail(string address)
		{
			return address != null && emailPattern.IsMatch(address);
		}

		#endregion
	}
}
