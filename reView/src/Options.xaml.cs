using System.Windows;
using Ixnerix.Shared;

namespace Ixnerix.reView
{
	/// <summary>
	/// Interaction logic for Options.xaml
	/// </summary>
	public partial class Options : Window
	{
		Ixnerix.reView.Properties.Settings Settings
		{
			get { return Ixnerix.reView.Properties.Settings.Default; }
		}

		public Options()
		{
			InitializeComponent();

			askForFileOnLaunch.IsChecked = Settings.AskForFileOnLauch;
			checkFileAssociation.IsChecked = Settings.CheckFileAssociation;
			recentFilesMaxCount.Text = Settings.RecentFilesMaxCount.ToString();
		}

		private void registerButton_Click(object sender, RoutedEventArgs e)
		{
			SharedFunctions.RegisterFileExtensions();
		}

		/// <summary>
		/// Stores the choices; a count that is not a positive number keeps the one saved.
		/// </summary>
		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			int count;
			Settings.AskForFileOnLauch = askForFileOnLaunch.IsChecked == true;
			Settings.CheckFileAssociation = checkFileAssociation.IsChecked == true;
			if (int.TryParse(recentFilesMaxCount.Text, out count) && count > 0)
				Settings.RecentFilesMaxCount = count;
			Settings.Save();

			DialogResult = true;
		}
	}
}
