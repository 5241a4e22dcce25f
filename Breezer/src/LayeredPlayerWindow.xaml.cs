/*
 * Keeps a single layered-player window through a private constructor and a static instance.
 * ShowWindow creates the instance on demand and OnClosed forgets it, so the next call builds a
 * fresh window. Tracks are separate AudioPlayer objects in an observable list bound to trackList,
 * and play and stop act on each track in turn.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// Plays several files together, each track an AudioPlayer of its own. There is one window.
    /// </summary>
    public partial class LayeredPlayerWindow : Window
    {
        private static LayeredPlayerWindow instance;
        private readonly ObservableCollection<AudioPlayer> tracks = new ObservableCollection<AudioPlayer>();

        private LayeredPlayerWindow()
        {
            InitializeComponent();
            trackList.ItemsSource = tracks;
        }

        public static void ShowWindow()
        {
            // A closed WPF window cannot be shown again, which is why OnClosed sets the instance
            // back to null.
            if (instance == null)
                instance = new LayeredPlayerWindow();

            instance.Show();
            instance.Activate();
        }

        /// <summary>
        /// The file chosen in the Workspace becomes a new track.
        /// </summary>
        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            MediaFile file = Engine.Context.CurrentFile;
            if (file == null)
                return;

            // Named by position, so after Clear the numbering starts again at Track 1.
            AudioPlayer track = new AudioPlayer("Track " + (tracks.Count + 1));
            try
            {
                track.Load(file, true);
                // Added only after Load returns, so a file that fails to load leaves the list
                // unchanged.
                tracks.Add(track);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Can not load the file. " + ex.Message, Title);
            }
        }

        private void playButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (AudioPlayer track in tracks)
                track.Play(true);
        }

        private void stopButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (AudioPlayer track in tracks)
                track.Stop(true);
        }

        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (AudioPlayer track in tracks)
                track.Load(null, true);
            tracks.Clear();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The handler ignores its arguments, so null is passed.
            clearButton_Click(this, null);
            instance = null;
            base.OnClosed(e);
        }
    }
}
