using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// Tapping the beat of the playing file gives its tempo. The Workspace shows its one instance
    /// again, so closing only hides it.
    /// </summary>
    public partial class BpmTapPadWindow : Window
    {
        #region Private field/s

        /// <summary>A longer pause starts a new count.</summary>
        private static readonly TimeSpan tapTimeout = TimeSpan.FromSeconds(2);
        private readonly List<DateTime> taps = new List<DateTime>();

        #endregion

        public static readonly DependencyProperty MediaProperty =
            DependencyProperty.Register("Media", typeof(MediaFile), typeof(BpmTapPadWindow), new UIPropertyMetadata(null, new PropertyChangedCallback(MediaChangedCallback)));

        public BpmTapPadWindow()
        {
            InitializeComponent();
        }

        public MediaFile Media
        {
            get { return (MediaFile)GetValue(MediaProperty); }
            set { SetValue(MediaProperty, value); }
        }

        private static void MediaChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BpmTapPadWindow window = (BpmTapPadWindow)sender;
            window.taps.Clear();
            window.mediaName.Text = window.Media == null ? string.Empty : window.Media.Name;
            window.tempoText.Text = window.Media != null && window.Media.Tempo > 0 ? "File: " + window.Media.Tempo + " BPM" : "Tap the beat";
        }

        /// <summary>
        /// The tempo is the number of taps per minute over the taps of this count.
        /// </summary>
        private void tapButton_Click(object sender, RoutedEventArgs e)
        {
            DateTime now = DateTime.Now;
            if (taps.Count > 0 && now - taps.Last() > tapTimeout)
                taps.Clear();
            taps.Add(now);

            if (taps.Count > 1)
            {
                double minutes = (taps.Last() - taps.First()).TotalMinutes;
                tempoText.Text = string.Format("{0:0.0} BPM", (taps.Count - 1) / minutes);
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
