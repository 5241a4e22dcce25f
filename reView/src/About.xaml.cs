using System.Reflection;
using System.Windows;

namespace Ixnerix.reView
{
	/// <summary>
	/// Interaction logic for About.xaml: the product name and version.
	/// </summary>
	public partial class About : Window
	{
		public About()
		{
			InitializeComponent();

			productName.Text = Ixnerix.reView.Properties.Settings.Default.ProductName;
			version.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
		}
	}
}
