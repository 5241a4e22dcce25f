/*
 * A Windows Forms dialog built entirely in code. The Reset button both runs reset_Click and closes
 * the dialog with OK, so a caller of ShowDialog can tell a confirmed reset from a cancelled one.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows.Forms;

namespace Ixnerix.Shared.Licensing
{
	/// <summary>
	/// Confirms the reset of licence data that can no longer be decrypted. Confirming deletes every
	/// licence data file of SecureStorage's store; cancelling deletes nothing.
	/// </summary>
	internal class LicenseReset : Form
	{
		public LicenseReset()
		{
			Text = "Ixnerix License Manager";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new System.Drawing.Size(360, 120);

			Label message = new Label() { Text = "All the license data of Ixnerix programs on this computer will be deleted. You will need to register again.", Left = 12, Top = 12, Width = 336, Height = 48 };
			Button reset = new Button() { Text = "Reset", DialogResult = DialogResult.OK, Left = 192, Top = 80 };
			Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 273, Top = 80 };
			reset.Click += new EventHandler(reset_Click);

			Controls.AddRange(new Control[] { message, reset, cancel });
			// Enter presses Reset and Esc presses Cancel, whose DialogResult closes the form
			// without deleting anything.
			AcceptButton = reset;
			CancelButton = cancel;
		}

		private void reset_Click(object sender, EventArgs e)
		{
			using (IsolatedStorageFile store = SecureStorage.GetStore())
			{
				// The store stays open until every name found by the pattern has gone to
				// DeleteSecureFile; the using block disposes it afterwards.
				foreach (string fileName in store.GetFileNames("*"))
				{
					SecureStorage.DeleteSecureFile(fileName);
				}
			}
		}
	}
}
