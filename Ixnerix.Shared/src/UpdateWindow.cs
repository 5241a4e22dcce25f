using System;
using System.Deployment.Application;
using System.Windows;
using System.Windows.Controls;

namespace Ixnerix.Shared
{
	/// <summary>
	/// Offers the update that the ClickOnce deployment finds and applies it. A program that was not
	/// network deployed has nothing to check.
	/// </summary>
	internal class UpdateWindow : Window
	{
		private readonly ApplicationDeployment deployment;

		private UpdateWindow(ApplicationDeployment deployment, UpdateCheckInfo info)
		{
			this.deployment = deployment;
			Title = "Update available";
			SizeToContent = SizeToContent.WidthAndHeight;
			ResizeMode = ResizeMode.NoResize;
			WindowStartupLocation = WindowStartupLocation.CenterScreen;

			Button install = new Button() { Content = "Install now", IsDefault = true, Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
			Button later = new Button() { Content = "Later", IsCancel = true, Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
			install.Click += new RoutedEventHandler(install_Click);

			StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			buttons.Children.Add(install);
			buttons.Children.Add(later);

			StackPanel content = new StackPanel() { Margin = new Thickness(12) };
			content.Children.Add(new TextBlock() { Text = string.Format("Version {0} is available (installed: {1}).", info.AvailableVersion, deployment.CurrentVersion), Margin = new Thickness(4) });
			content.Children.Add(buttons);
			Content = content;
		}

		/// <summary>
		/// Checks the deployment for an update and shows the window only when one is found.
		/// </summary>
		internal static void CheckForUpdates()
		{
			if (!ApplicationDeployment.IsNetworkDeployed)
				return;

			ApplicationDeployment deployment = ApplicationDeployment.CurrentDeployment;
			UpdateCheckInfo info;
			try
			{
				info = deployment.CheckForDetailedUpdate();
			}
			catch (Exception)
			{
				// Offline, or the deployment server can not be reached: try again on the next close.
				return;
			}

			if (info.UpdateAvailable)
				new UpdateWindow(deployment, info).ShowDialog();
		}

		private void install_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				deployment.Update();
				MessageBox.Show("The update has been installed. It will be used from the next start.", Title);
			}
			catch (Exception ex)
			{
				MessageBox.Show("The update can not be installed. " + ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			Close();
		}
	}
}
