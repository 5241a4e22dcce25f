/*
 * Declares the application's routed UI commands as shared static instances that XAML and code can
 * refer to. Each command only carries a display text, a Name and this class as its owner, and runs
 * no code itself. WPF routes its Executed and CanExecute events through the element tree until a
 * CommandBinding for that exact instance handles them. The static constructor also captures the
 * dispatcher of whichever thread first touches the class.
 */
using System.Windows.Input;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using Ixnerix.Breezer.Services;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// Because the class has an explicit static constructor, all the field initializers below run
    /// in the order written just before the first access to any member, and then the constructor
    /// body runs.
    /// </summary>
    public static class CommandLibrary
    {
        #region Private field/s

        /// <summary>
        /// Set once, from the thread that first uses the class. Dispatcher.CurrentDispatcher
        /// creates a dispatcher for that thread if it has none, so first use from a worker thread
        /// would capture that thread's dispatcher rather than the UI thread's.
        /// </summary>
        private static Dispatcher dispatcher;       

        #endregion
        #region Public field/s

        /// <summary>
        /// The constructor arguments are the display text, the command Name and the owner type. A
        /// MenuItem bound to a command shows this text as its header when it has no header of its
        /// own, and none of these commands is given input gestures.
        /// </summary>
        public static RoutedUICommand ShowAdvancedFileInformationPanel =
            new RoutedUICommand("Metadata", "ShowAdvancedFileInformationPanel", typeof(CommandLibrary));
        public static RoutedUICommand OpenFolderInWindowsExplorer = 
            new RoutedUICommand("Explorer here", "OpenFolderInWindowsExplorer", typeof(CommandLibrary));
        public static RoutedUICommand LocateInFolderBrowser =
            new RoutedUICommand("Locate in folder browser", "LocateInFolderBrowser", typeof(CommandLibrary));
        /// <summary>
        /// The Name here is ShowAboutWindow, not the field name, so any lookup by Name must use
        /// that string.
        /// </summary>
        public static RoutedUICommand ShowAboutBox =
            new RoutedUICommand("About", "ShowAboutWindow", typeof(CommandLibrary));
        public static RoutedUICommand ShowOptionsDialog =
            new RoutedUICommand("Options", "ShowOptionsDialog", typeof(CommandLibrary));
        /// <summary>
        /// The labels in this cue point group are user-facing: editing the first argument changes
        /// the visible menu text, while the second argument stays the command Name.
        /// </summary>
        public static RoutedUICommand SnapScrubberToCuePoints =
            new RoutedUICommand("Snap to cue points", "SnapScrubberToCuePoints", typeof(CommandLibrary));
        public static RoutedUICommand GoToPrevinousCuePoint =
            new RoutedUICommand("Go to previnous cue point", "GoToPrevinousCuePoint", typeof(CommandLibrary));
        public static RoutedUICommand GoToNextCuePoint =
            new RoutedUICommand("Go to next cue point", "GoToNextCuePoint", typeof(CommandLibrary));
        public static RoutedUICommand CrashApplication =
            new RoutedUICommand("Crash application", "crashApplication", typeof(CommandLibrary));
        public static RoutedUICommand Search =
            new RoutedUICommand("Search", "search", typeof(CommandLibrary));
        /// <summary>
        /// DockLeft and DockRight have the one-word texts Left and Right, so a bound MenuItem
        /// without its own header displays just that word.
        /// </summary>
        public static RoutedUICommand DockLeft =
            new RoutedUICommand("Left", "dockWindowLeft", typeof(CommandLibrary));
        public static RoutedUICommand DockRight =
            new RoutedUICommand("Right", "dockWindowRight", typeof(CommandLibrary));
        public static RoutedUICommand Undock =
            new RoutedUICommand("Undock", "undockWindow", typeof(CommandLibrary));
        public static RoutedUICommand ToggleCueTicks =
            new RoutedUICommand("Toggle cue ticks", "toggleCueTicks", typeof(CommandLibrary));
        /// <summary>
        /// The text embeds the product name directly instead of reading
        /// ServiceBase.Settings.ProductName, so renaming the product means editing this string as
        /// well.
        /// </summary>
        public static RoutedUICommand CloseApplication =
            new RoutedUICommand("Close Breezer", "closeApplication", typeof(CommandLibrary));
        public static RoutedUICommand ToggleAutoPreview =
            new RoutedUICommand("Toggle auto preview (on file selection)", "toggleAutoPreview", typeof(CommandLibrary));
        public static RoutedUICommand ShowHelp =
            new RoutedUICommand("Help", "help", typeof(CommandLibrary));
        public static RoutedUICommand ToggleAutoHide =
            new RoutedUICommand("Auto hide", "toggleAutoHide", typeof(CommandLibrary));
        /// <summary>
        /// Each field is its own instance: a CommandBinding for PlayCommand does not receive Stop
        /// or Pause, so every transport action needs its own binding.
        /// </summary>
        public static RoutedUICommand PlayCommand =
           new RoutedUICommand("Play", "play", typeof(CommandLibrary));
        public static RoutedUICommand StopCommand =
            new RoutedUICommand("Stop", "stop", typeof(CommandLibrary));
        public static RoutedUICommand PauseCommand =
            new RoutedUICommand("Pause", "pause", typeof(CommandLibrary));
        public static RoutedUICommand OpenWindowsMixer =
           new RoutedUICommand("Open mixer", "openWindowsMixer", typeof(CommandLibrary));
        public static RoutedUICommand OpenWindowsCalculator =
           new RoutedUICommand("Open calculator", "openWindowsCalculator", typeof(CommandLibrary));
        public static RoutedUICommand NextCommand =
            new RoutedUICommand("Next", "next", typeof(CommandLibrary));
        public static RoutedUICommand PrevinousCommand =
            new RoutedUICommand("Previnous", "previnous", typeof(CommandLibrary));
        /// <summary>
        /// RepeatCommand and LayeredPlayerTrackToggleLooping both display Toggle looping but are
        /// different objects, so the one a control uses decides which binding handles it.
        /// </summary>
        public static RoutedUICommand RepeatCommand =
            new RoutedUICommand("Toggle looping", "repeat", typeof(CommandLibrary));
        public static RoutedUICommand PinFolder =
            new RoutedUICommand("Pin folder", "pinFolder", typeof(CommandLibrary));
        public static RoutedUICommand PinCustomFolder =
            new RoutedUICommand("Pin path", "pinCustomFolder", typeof(CommandLibrary));
        public static RoutedUICommand EnableLoopGrippers =
            new RoutedUICommand("Loop grippers", "loopGrippers", typeof(CommandLibrary));
        public static RoutedUICommand ToggleDbLevelsLabel =
            new RoutedUICommand("dB levels label", "dBLevels", typeof(CommandLibrary));
        public static RoutedUICommand ToggleVuMeter =
            new RoutedUICommand("Vu meters", "vuMeters", typeof(CommandLibrary));
        public static RoutedUICommand StopPlayerOnLostFocus =
            new RoutedUICommand("Stop on window deactivation", "stopPlayerOnLostFocus", typeof(CommandLibrary));
        public static RoutedUICommand GoUpOneLevel =
            new RoutedUICommand("Go to the parent folder", "goToTheParentFolder", typeof(CommandLibrary));
        public static RoutedUICommand CopyPathToClipBoard =
            new RoutedUICommand("Copy path to clipboard", "copyPathToclipboard", typeof(CommandLibrary));
        public static RoutedUICommand ToggleWaveScrubberVisibility =
            new RoutedUICommand("Toggle wave scrubber visibility", "toggleWaveScrubberVisibility", typeof(CommandLibrary));
        public static RoutedUICommand SetSpectrumAnalyzerPrecision =
            new RoutedUICommand("Spectrum analyzer precision", "setSpectrumAnalyzerPrecision", typeof(CommandLibrary));
        public static RoutedUICommand ToggleSpectrumAnalyzerVisibility =
            new RoutedUICommand("Toggle spectrum analyzer", "toggleSpectrumAnalyzerVisibility", typeof(CommandLibrary));
        public static RoutedUICommand ShowBpmTapPad =
            new RoutedUICommand("Tap pad", "showBpmTapPad", typeof(CommandLibrary));
        public static RoutedUICommand RefreshView =
            new RoutedUICommand("Refresh view", "refreshView", typeof(CommandLibrary));
        public static RoutedUICommand ChangeWaveformVerticalExagerationValue =
            new RoutedUICommand("Waveform view vertical exageration", "changeWaveformVerticalExagerationValue", typeof(CommandLibrary));

        public static RoutedUICommand CopySelectionToClipborad =
            new RoutedUICommand("Copy", "copySelectionToClipborad", typeof(CommandLibrary));
        public static RoutedUICommand ClearRepeatRange =
            new RoutedUICommand("Clear repeat range", "clearRepeatRange", typeof(CommandLibrary));
        public static RoutedUICommand PlayRange =
            new RoutedUICommand("Play range", "playRange", typeof(CommandLibrary));
        /// <summary>
        /// ExportFileListToCsv keeps its field name as its command Name, starting with a capital
        /// letter, unlike most earlier names such as goBack.
        /// </summary>
        public static RoutedUICommand ChangeTapPadWindowOpacity =
            new RoutedUICommand("Opacity", "changeTapPadWindowOpacity", typeof(CommandLibrary));
        public static RoutedUICommand ExportFileListToCsv =
            new RoutedUICommand("Export file list to csv (Excel)", "ExportFileListToCsv", typeof(CommandLibrary));
        public static RoutedUICommand GoBack =
            new RoutedUICommand("Go back", "goBack", typeof(CommandLibrary));
        public static RoutedUICommand PlayAll =
            new RoutedUICommand("Play all", "playAll", typeof(CommandLibrary));
        /// <summary>
        /// MuteLayeredPlayerTrack and MuteLayeredPlayerTracks have identical text and Name. Only
        /// the field reference tells them apart, since routing matches command instances, not
        /// names.
        /// </summary>
        public static RoutedUICommand MuteLayeredPlayerTrack =
            new RoutedUICommand("Mute", "MuteLayeredPlayerTrack", typeof(CommandLibrary));
        public static RoutedUICommand MuteLayeredPlayerTracks =
            new RoutedUICommand("Mute", "MuteLayeredPlayerTrack", typeof(CommandLibrary));
        public static RoutedUICommand ToggleLayeredPlayer =
            new RoutedUICommand("Layer player", "ToggleLayeredPlayer", typeof(CommandLibrary));
        public static RoutedUICommand ClearLayeredPlayerTrack =
            new RoutedUICommand("Clear track", "ClearLayeredPlayerTrack", typeof(CommandLibrary));
        public static RoutedUICommand ClearLayeredPlayerTracks =
            new RoutedUICommand("Clear all tracks", "ClearLayeredPlayerTracks", typeof(CommandLibrary));
        public static RoutedUICommand SetLayeredPlayerTrackCount =
            new RoutedUICommand("Set track count", "SetLayeredPlayerTrackCount", typeof(CommandLibrary));
        public static RoutedUICommand ChangeSpectrumAnalyzerScalingMode =
            new RoutedUICommand("Scaling mode", "ChangeSpectrumAnalyzerScalingMode", typeof(CommandLibrary));
        public static RoutedUICommand ToggleSpectrumAnalyzerLinearity =
            new RoutedUICommand("Toggle linearity", "ToggleSpectrumAnalyzerLinearity", typeof(CommandLibrary));
        /// <summary>
        /// Its text Stop matches StopCommand's, but a binding for StopCommand will not handle this
        /// instance.
        /// </summary>
        public static RoutedUICommand StopBatchPlayer =
            new RoutedUICommand("Stop", "StopBatchPlayer", typeof(CommandLibrary));
        public static RoutedUICommand HideSpectrumAnalyzerOnLayeredPlayer =
            new RoutedUICommand("Hide spectrums", "HideSpectrumAnalyzerOnLayeredPlayer", typeof(CommandLibrary));
        public static RoutedUICommand LayeredPlayerTrackToggleLooping =
            new RoutedUICommand("Toggle looping", "LayeredPlayerTrackToggleLooping", typeof(CommandLibrary));

        #endregion

        /// <summary>
        /// Runs once per application domain, after every command field above has been created.
        /// </summary>
        static CommandLibrary()
        {
            // The captured dispatcher is kept for the life of the process and is not refreshed if
            // other threads later use the class.
            dispatcher = Dispatcher.CurrentDispatcher;
        }

    }
}
