using System.Windows;

namespace Ixnerix.reView
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// Main application window (without any content) to host content.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Instantiate a new window.
        /// </summary>
        public MainWindow()
        {
            // Loads the markup, which declares no content, so the window stays empty.
            InitializeComponent();
        }
    }
}
