/*
 * Window that shows the commercial license text in a text box and closes when its close button is
 * clicked.
 */
namespace Ixnerix.Breezer
{
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using Ixnerix.Breezer.Services;

    /// <summary>
    /// Interaction logic for LicenseView.xaml
    /// </summary>
    public partial class LicenseView : Window
    {
        public LicenseView()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.WireEvents();

            try
            {
                // The relative file name is resolved against the process's current directory, not
                // the executable's folder. Any read failure, such as a missing file, is caught and
                // reported in a message box titled with the product name, and the text box is left
                // unchanged.
                this.textBox.Text = File.ReadAllText("CommercialLicense.txt");
            }
            catch
            {
                MessageBox.Show("Can not read the license file. An error has occurred.", ServiceBase.Settings.ProductName);
            }   
        }

        #region Private method/s

        private void WireEvents()
        {
            closeButton.Click += new RoutedEventHandler(closeButton_Click);
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
