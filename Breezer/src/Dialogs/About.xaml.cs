using System.Reflection;
using System.Windows;
using Ixnerix.Breezer.Services;

namespace Ixnerix.Breezer.Dialogs
{
    /// <summary>
    /// The product name and version, and the way to the licence text.
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            productName.Text = ServiceBase.Settings.ProductName;
            version.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void licenseButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseView view = new LicenseView();
            view.Owner = this;
            view.ShowDialog();
        }
    }
}
