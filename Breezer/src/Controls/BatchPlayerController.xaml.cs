/*
 * Wires the batch-play buttons to Engine.Context. Play All starts a batch over the current view.
 * Stop ends the batch and then the Workspace player, and Previous and Next step through the batch.
 * The Loaded handler subscribes once to PlayingAllValueChanged, and each change re-enables the
 * step buttons and makes WPF query every command again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// Plays every file of the current view in turn, through Context's batch player.
    /// </summary>
    public partial class BatchPlayerController : UserControl
    {
        public BatchPlayerController()
        {
            InitializeComponent();
            Loaded += BatchPlayerController_Loaded;
        }

        private void BatchPlayerController_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again whenever the control is re-added to the tree, so removing the
            // handler keeps a single subscription to the context event.
            Loaded -= BatchPlayerController_Loaded;
            if (DesignerDetector.IsDesignMode)
                return;

            Engine.Context.PlayingAllValueChanged += Context_PlayingAllValueChanged;
        }

        /// <summary>
        /// The batch thread raises this too, so the buttons are updated on the UI thread.
        /// </summary>
        private void Context_PlayingAllValueChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(delegate
            {
                previousButton.IsEnabled = nextButton.IsEnabled = Engine.Context.IsBatchPlayerRunning;
                // The CanExecute handlers depend on IsBatchPlayerRunning, which WPF does not
                // watch, so the command states are refreshed by hand here.
                CommandManager.InvalidateRequerySuggested();
            }));
        }

        private void PlayAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Counts every item of the view; MoveSelection shows that the view can hold items that
            // are not a MediaFile.
            e.CanExecute = Engine.Context != null && Engine.Context.CurrentFileView.Count > 0;
        }

        private void PlayAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Engine.Context.StartBatchPlayOnCurrentView();
        }

        private void BatchPlayerRunning_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Engine.Context != null && Engine.Context.IsBatchPlayerRunning;
        }

        private void StopBatchPlayer_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Engine.Context.StopBatchPlayer();
            // The batch player is stopped before the file it is playing.
            Workspace.Player.Stop(true);
        }

        private void previousButton_Click(object sender, RoutedEventArgs e)
        {
            // Enabled only while the batch player runs.
            Engine.Context.MovePrevinous();
        }

        private void nextButton_Click(object sender, RoutedEventArgs e)
        {
            Engine.Context.MoveNext();
        }
    }
}
