/*
 * Builds its layout in code: a slider that fills a DockPanel, with a time readout docked to the
 * right. Player position events move the slider and rewrite the readout, and slider moves made by
 * the user seek the Workspace player. The updating flag tells the two apart, so a programmatic
 * update never seeks back.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// The playing position of the master player, as a slider to seek with, and the time.
    /// </summary>
    public class Scrubber : UserControl
    {
        #region Private field/s

        /// <summary>
        /// The range becomes seconds once the player reports a length; IsMoveToPointEnabled makes a
        /// click on the track jump to that point instead of stepping.
        /// </summary>
        private readonly Slider slider = new Slider() { Minimum = 0, Maximum = 1, IsMoveToPointEnabled = true, VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBlock time = new TextBlock() { Margin = new Thickness(6, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center };
        private bool updating;

        #endregion

        public static readonly DependencyProperty MediaProperty =
            DependencyProperty.Register("Media", typeof(MediaFile), typeof(Scrubber), new UIPropertyMetadata(null));

        public Scrubber()
        {
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(time, Dock.Right);
            panel.Children.Add(time);
            // Added last, the slider takes the space left beside the right-docked time, because a
            // DockPanel fills with its last child by default.
            panel.Children.Add(slider);
            Content = panel;

            slider.ValueChanged += slider_ValueChanged;
            Loaded += Scrubber_Loaded;
        }

        public MediaFile Media
        {
            get { return (MediaFile)GetValue(MediaProperty); }
            set { SetValue(MediaProperty, value); }
        }

        private void Scrubber_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= Scrubber_Loaded;
            if (!DesignerDetector.IsDesignMode)
                Workspace.Player.PositionChanged += Player_PositionChanged;
        }

        private void Player_PositionChanged(object sender, EventArgs e)
        {
            AudioPlayer player = Workspace.Player;
            updating = true;
            // At least 1, so the slider keeps a non-empty range when the length is zero.
            slider.Maximum = Math.Max(player.Length.TotalSeconds, 1);
            slider.Value = player.Position.TotalSeconds;
            updating = false;

            // Shows minutes and seconds with tenths: 75.3 s of 180 s gives "01:15.3 / 03:00.0".
            // The colons and dot are escaped because TimeSpan custom formats need literal
            // characters escaped. mm holds only 0 to 59, so hours are not shown.
            time.Text = string.Format("{0:mm\\:ss\\.f} / {1:mm\\:ss\\.f}", player.Position, player.Length);
        }

        /// <summary>
        /// Only the user's moves seek; the player's own updates are passed over.
        /// </summary>
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!updating && Media != null)
                Workspace.Player.Position = TimeSpan.FromSeconds(slider.Value);
        }
    }
}
