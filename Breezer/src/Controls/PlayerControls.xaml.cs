/*
 * Drives the Workspace's shared AudioPlayer from routed commands. Play toggles playback, and Next
 * and Previous set Engine.Context.CurrentFile to a neighbouring media file of the current view.
 * Two toggles flip the player's Loop and the preview-on-selection setting, and each is mirrored
 * into its button. The CurrentMedia change callback fills the tempo label, and the Loaded handler
 * syncs the preview button and relabels the play button from the player's start and stop events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixnerix.Breezer.Services;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// The transport of the master player: play or stop, next and previous file of the view,
    /// looping and the preview on selection. The Workspace's keys are aimed at it.
    /// </summary>
    public partial class PlayerControls : UserControl
    {
        /// <summary>
        /// Registered with a change callback, so setting CurrentMedia, from code or a binding,
        /// refreshes the tempo text.
        /// </summary>
        public static readonly DependencyProperty CurrentMediaProperty =
            DependencyProperty.Register("CurrentMedia", typeof(MediaFile), typeof(PlayerControls), new UIPropertyMetadata(null, new PropertyChangedCallback(CurrentMediaChangedCallback)));

        public PlayerControls()
        {
            InitializeComponent();
            Loaded += PlayerControls_Loaded;
        }

        public MediaFile CurrentMedia
        {
            get { return (MediaFile)GetValue(CurrentMediaProperty); }
            set { SetValue(CurrentMediaProperty, value); }
        }

        private void PlayerControls_Loaded(object sender, RoutedEventArgs e)
        {
            // Detached at once, so a later Loaded does not subscribe to the player events a second
            // time.
            Loaded -= PlayerControls_Loaded;
            if (DesignerDetector.IsDesignMode)
                return;

            autoPreviewButton.IsChecked = ServiceBase.Settings.PreviewOnFileSelection;
            // The label follows the player's own events, so it also changes when playback starts
            // or stops from elsewhere.
            Workspace.Player.PlaybackStarted += delegate { playButton.Content = "Stop"; };
            Workspace.Player.PlaybackStopped += delegate { playButton.Content = "Play"; };
        }

        private static void CurrentMediaChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PlayerControls controls = (PlayerControls)sender;
            MediaFile media = controls.CurrentMedia;
            // For example, a Tempo of 120 shows "120 BPM", while a null file or a tempo of 0 or
            // less clears the text.
            controls.tempo.Text = media != null && media.Tempo > 0 ? media.Tempo + " BPM" : string.Empty;
        }

        private void HasMedia_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CurrentMedia != null;
        }

        /// <summary>
        /// Plays, or stops what plays. A file the user plays ends the batch player.
        /// </summary>
        private void Play_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Engine.Context.SignalUserInteraction();
            if (Workspace.Player.IsPlaying)
                Workspace.Player.Stop(true);
            else
                Workspace.Player.Play(true);
        }

        private void Stop_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Engine.Context.SignalUserInteraction();
            Workspace.Player.Stop(true);
        }

        private void Next_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MoveSelection(1);
        }

        private void Previnous_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MoveSelection(-1);
        }

        /// <summary>
        /// Chooses the next (or previous) media file of the view; folders are passed over.
        /// </summary>
        private void MoveSelection(int step)
        {
            var view = Engine.Context.CurrentFileView;
            // Starts one step from the current file and walks in the step's direction until a
            // MediaFile is found or the view ends, with no wrap-around. In a view of Folder, A,
            // Folder, B with A current, step 1 tries index 2, skips the folder and picks B. If
            // IndexOf gives -1, step 1 starts at the first item and step -1 does nothing.
            for (int i = view.IndexOf(CurrentMedia) + step; i >= 0 && i < view.Count; i += step)
            {
                if (view[i] is MediaFile)
                {
                    Engine.Context.CurrentFile = (MediaFile)view[i];
                    return;
                }
            }
        }

        private void Repeat_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Workspace.Player.Loop = !Workspace.Player.Loop;
            // The button is set from the player's value rather than toggled, so the two always
            // agree.
            repeatButton.IsChecked = Workspace.Player.Loop;
        }

        private void ToggleAutoPreview_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ServiceBase.Settings.PreviewOnFileSelection = !ServiceBase.Settings.PreviewOnFileSelection;
            // The button is set from the stored setting, so it shows the value the setting holds
            // after the flip.
            autoPreviewButton.IsChecked = ServiceBase.Settings.PreviewOnFileSelection;
        }
    }
}
