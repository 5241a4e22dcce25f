using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Ixnerix.Breezer.Dialogs
{
    /// <summary>
    /// Asks for a folder to pin; OK is offered only for a folder that exists.
    /// </summary>
    public partial class PinCustomPath : Window
    {
        public PinCustomPath()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            pathBox.Focus();
        }

        public string Path
        {
            get { return pathBox.Text.Trim(); }
        }

        private void pathBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            okButton.IsEnabled = Directory.Exists(Path);
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
