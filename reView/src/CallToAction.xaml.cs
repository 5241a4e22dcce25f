/*
 * Points the product link at BetaExpirationUri when the window is built, and opens a followed link
 * through the shell. When the box is ticked, the close button clears ShowCallToActionWindow.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace Ixnerix.reView
{
	/// <summary>
	/// Interaction logic for CallToAction.xaml, shown when a beta closes.
	/// </summary>
	public partial class CallToAction : Window
	{
		public CallToAction()
		{
			InitializeComponent();
			// new Uri throws if the setting does not hold an absolute URI.
			productLink.NavigateUri = new Uri(Ixnerix.reView.Properties.Settings.Default.BetaExpirationUri);
		}

		private void productLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(e.Uri.AbsoluteUri);
		}

		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
			// IsChecked is a nullable bool, so an indeterminate box counts as unticked.
			if (doNotShowAgain.IsChecked == true)
				Ixnerix.reView.Properties.Settings.Default.ShowCallToActionWindow = false;
		}
	}
}
