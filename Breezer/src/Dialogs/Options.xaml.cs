using System;
using System.Windows;
using Ixnerix.Breezer.Services;

namespace Ixnerix.Breezer.Dialogs
{
    /// <summary>
    /// The settings that no command of the Workspace changes, and the audio driver.
    /// </summary>
    public partial class Options : Window
    {
        private Properties.Settings Settings
        {
            get { return ServiceBase.Settings; }
        }

        public Options()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            deepScan.IsChecked = Settings.DeepScanEnabled;
            startSearchOnKeyDown.IsChecked = Settings.StartSearchOnKeyDown;
            restoreViewOnSearchCancelled.IsChecked = Settings.RestorePrevinousViewOnSearchCancelled;
            showLayeredPlayer.IsChecked = Settings.ShowLayeredPlayerOnStartup;
            glassWindow.IsChecked = Settings.EnableGlassWindow;
            undockingDelay.Text = Settings.UndockingDelayOnMouseOverGrip.ToString();

            audioDriver.Items.Add("WASPI");
            audioDriver.Items.Add("DirectSound");
            try
            {
                foreach (string driver in Context.AsioDrivers)
                    audioDriver.Items.Add(driver);
            }
            catch (Exception)
            {
                // No ASIO drivers can be listed: the other outputs stay.
            }
            audioDriver.SelectedItem = Settings.AudioDriver;
        }

        /// <summary>
        /// Stores the choices; a delay that is not a number keeps the one saved. The driver is
        /// used from the next file loaded.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            int delay;
            Settings.DeepScanEnabled = deepScan.IsChecked == true;
            Settings.StartSearchOnKeyDown = startSearchOnKeyDown.IsChecked == true;
            Settings.RestorePrevinousViewOnSearchCancelled = restoreViewOnSearchCancelled.IsChecked == true;
            Settings.ShowLayeredPlayerOnStartup = showLayeredPlayer.IsChecked == true;
            Settings.EnableGlassWindow = glassWindow.IsChecked == true;
            if (int.TryParse(undockingDelay.Text, out delay) && delay >= 0)
                Settings.UndockingDelayOnMouseOverGrip = delay;
            if (audioDriver.SelectedItem != null)
                Settings.AudioDriver = (string)audioDriver.SelectedItem;
            Settings.Save();

            DialogResult = true;
        }
    }
}
