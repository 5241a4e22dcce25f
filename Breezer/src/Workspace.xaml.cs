/*
 * Runs the main window of the player. On load it binds the player, both scrubbers and the BPM tap
 * pad to the engine context's current file, wires commands and key gestures, restores saved window
 * bounds, runs first-run setup and checks the license. The window can be docked to the left or
 * right screen edge as an app bar through AppBarFunctions, and dockedEdge records the current edge
 * for the docking, sizing, info bar and saving paths. With auto-hide on, a docked window shrinks
 * to an 8-pixel strip when deactivated and widens to the stored docked width when activated,
 * either by a click or by undockingTimer calling Activate while the mouse stays over it. A static
 * AudioPlayer and a static instance reference let other code reach the player and post status and
 * info bar messages onto the window's dispatcher.
 */
using System;
using System.ComponentModel;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Ixnerix.Breezer.Controls;
using Ixnerix.Breezer.Dialogs;
using Ixnerix.Breezer.Services;
using Ixnerix.Shared;
using ToolBar = Ixnerix.Breezer.Controls.ToolBar;
using Microsoft.WindowsAPICodePack.Shell;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media;
using System.IO;
using System.Diagnostics;

namespace Ixnerix.Breezer
{
    public partial class Workspace
    {
        #region Public Enums

        /// <summary>
        /// Values start at 1 and are added to 61440 by ResizeWindow, so Left sends 61441 and
        /// BottomRight sends 61448; reordering or inserting members changes the value sent to the
        /// window.
        /// </summary>
        public enum ResizeDirection
        {
            Left = 1,
            Right,
            Top,
            TopLeft,
            TopRight,
            Bottom,
            BottomLeft,
            BottomRight
        }

        public enum WorkspaceMessageType
        {
            Info,
            Error,
            Warning
        }

        #endregion Public Enums

        #region Private Constants

        private const int WM_SYSCOMMAND = 0x112;

        #endregion Private Constants

        #region Private Fields

        /// <summary>
        /// Created in OnLoaded; each tick collapses the info bar, and ShowInfoBarMessage restarts
        /// it with the caller's delay, so only the latest message's delay counts.
        /// </summary>
        private DispatcherTimer infoBarHideTimer;
        private bool isDockingGripsDragging;
        private BpmTapPadWindow tapPad;
        /// <summary>
        /// Set by each constructor run, so the most recently constructed window is the one the
        /// static members act on.
        /// </summary>
        private static Workspace instance;
        /// <summary>
        /// Created once by the static constructor and shared by every Workspace through Player.
        /// </summary>
        private static readonly AudioPlayer rawPlayer;
        /// <summary>
        /// NONE means floating; Dock, Undock, UpdateDeskBarSize, SetSettings, ShowInfoBarMessage
        /// and the grip handlers all branch on it, and UpdateDocking writes it as its last step.
        /// </summary>
        private ABEdge dockedEdge = ABEdge.NONE;
        private HwndSource hwndSource;
        /// <summary>
        /// Background priority; its interval comes from settings in OnLoaded. It runs while the
        /// mouse is over a docked window, and each tick tries Activate.
        /// </summary>
        private DispatcherTimer undockingTimer = new DispatcherTimer(DispatcherPriority.Background);
        /// <summary>
        /// Debounce for SizeChanged: each size change restarts it, so ResizingDone fires once, 250
        /// ms after the last change.
        /// </summary>
        private DispatcherTimer resizeTimer = new DispatcherTimer();
        private IntPtr retInt = IntPtr.Zero;

        #endregion Private Fields

        #region Public Properties

        internal PlayerControls PlayerControls
        {
            get { return player; }
        }

        #endregion Public Properties

        #region Private Properties

        private bool IsVistaOrHigher
        {
            // Major version 6 and above covers Vista and later releases; the glass paths and the
            // first-run audio driver choice depend on it.
            get { return Environment.OSVersion.Version.Major >= 6; }
        }

        internal bool EnableGlassWindow
        {
            get { return ServiceBase.Settings.EnableGlassWindow; }
        }

        #endregion Private Properties

        #region Public Links

        public Dispatcher WpfDispatcher
        {
            get { return base.Dispatcher; }
        }

        public bool AutoHide
        {
            get { return Ixnerix.Breezer.Services.ServiceBase.Settings.AutoHideIfDocked; }
        }

        internal static AudioPlayer Player
        {
            get { return rawPlayer; }
        }

        #endregion Public Links

        #region Private Links

        private Breezer.Properties.Settings Settings
        {
            get { return Ixnerix.Breezer.Properties.Settings.Default; }
        }

        #endregion Private Links

        #region Constructor

        /// <summary>
        /// Runs once before the type is first used, so Player is ready before any window is
        /// constructed.
        /// </summary>
        static Workspace()
        {
            rawPlayer = new AudioPlayer("Master");
            rawPlayer.InitializeVisualizationEngine();
        }

        /// <summary>
        /// The window handle does not exist yet here, so hwndSource is filled later in
        /// InitializeWindowSource when SourceInitialized fires.
        /// </summary>
        public Workspace()
        {
            InitializeComponent();
            instance = this;
            this.SourceInitialized += InitializeWindowSource;
        }

        #endregion Constructor

        #region Public Properties

        public static Workspace Instance
        {
            get { return instance; }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// ResizeWindow sends its message through this handle, so grip resizing depends on this
        /// having run.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            // Unsubscribes itself first so the setup below runs once even if Loaded fires again.
            Loaded -= OnLoaded;

            if (DesignerDetector.IsDesignMode)
                return;

            Title = String.Format("{0} - {1}", Ixnerix.Breezer.Properties.Settings.Default.ProductName, "Professional edition");

            resizeTimer.Interval = TimeSpan.FromMilliseconds(250);

            undockingTimer.Interval = TimeSpan.FromMilliseconds(Ixnerix.Breezer.Services.ServiceBase.Settings.UndockingDelayOnMouseOverGrip);

            // Glass exclusion is applied here and repeated after resizes and wave scrubber
            // toggles, each of which changes mainGrid's layout.
            if (IsVistaOrHigher && EnableGlassWindow)
            {
                ExcludeElementFromAeroGlass(mainGrid);
            }

            WireEvents();

            // One TwoWay binding to Engine.Context.CurrentFile is shared by the player, both
            // scrubbers and the tap pad, so a file set through any of them updates the context
            // and, through it, all the others.
            Binding binding = new Binding("CurrentFile");
            binding.Source = Engine.Context;
            binding.Mode = BindingMode.TwoWay;
            player.SetBinding(PlayerControls.CurrentMediaProperty, binding);
            scrubber.SetBinding(Scrubber.MediaProperty, binding);
            waveScrubber.SetBinding(WaveScrubber.MediaProperty, binding);

            RegisterCommands();

            LoadSettings();

            // ShowInfoBarMessage restarts this timer, so info bar messages depend on this line
            // having run.
            infoBarHideTimer = new DispatcherTimer();
            infoBarHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
            infoBarHideTimer.Tick += infoBarHideTimer_Tick;

            tapPad = new BpmTapPadWindow();
            tapPad.Owner = this;
            tapPad.SetBinding(BpmTapPadWindow.MediaProperty, binding);

            // Counted on every load, including the first; SetSettings saves it along with the
            // other settings.
            Ixnerix.Breezer.Properties.Settings.Default.RunCount++;

            if (Settings.FirstRun)
            {
                // An exception in first-run setup is reported and swallowed so the license check
                // and the rest of loading still run.
                try
                {
                    DoFirstRun();
                }
                catch (Exception ex)
                {
                    SharedFunctions.ShowErrorBox("A serious error has occured while setting up Ixnerix Breezer for the first run. The program will try to continue. " + ex.Message);
                }
            }

            CheckLicense();

            if (Ixnerix.Breezer.Properties.Settings.Default.ShowLayeredPlayerOnStartup)
            {
                LayeredPlayerWindow.ShowWindow();
            }
        }

        /// <summary>
        /// The glass handler is attached only under the same condition OnLoaded uses for glass
        /// exclusion; each grip gets both resize and dock handlers.
        /// </summary>
        private void WireEvents()
        {
            if (IsVistaOrHigher && EnableGlassWindow)
            {
                AeroGlassCompositionChanged += Workspace_AeroGlassCompositionChanged;
            }
            resizeTimer.Tick += ResizingDone;
            TextInput += Workspace_TextInput;
            SizeChanged += Workspace_SizeChanged;
            undockingTimer.Tick += undockingTimer_Tick;
            Application.Current.Deactivated += Current_Deactivated;

            leftGrip.MouseDown += OnDockingGripResize;
            rightGrip.MouseDown += OnDockingGripResize;
            leftGrip.MouseMove += DisplayResizeCursor;
            rightGrip.MouseMove += DisplayResizeCursor;
            // PreviewMouseMove tunnels before the grips' bubbling MouseMove, so the reset to Arrow
            // runs first and DisplayResizeCursor can then set the resize cursor while over a grip.
            PreviewMouseMove += ResetCursor;
            leftGrip.DockRequested += grips_DockRequested;
            rightGrip.DockRequested += grips_DockRequested;
        }

        private void infoBarHideTimer_Tick(object sender, EventArgs e)
        {
            infoBar.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Fires when the whole application loses focus; Stop(true) runs only when the setting is
        /// on and something is playing.
        /// </summary>
        private void Current_Deactivated(object sender, EventArgs e)
        {
            if (ServiceBase.Settings.StopPlayerOnWindowDeactivation &&
                Player.IsPlaying)
            {
                Player.Stop(true);
            }
        }

        /// <summary>
        /// Without glass the background falls back to a solid color; the redraw is forced either
        /// way.
        /// </summary>
        private void Workspace_AeroGlassCompositionChanged(object sender, AeroGlassCompositionChangedEvenArgs e)
        {
            if (e.GlassAvailable)
            {
                SetAeroGlassTransparency();
            }
            else
            {
                Background = Brushes.WhiteSmoke;
            }

            InvalidateVisual();
        }

        /// <summary>
        /// Thresholds: below 820 px wide the status message hides; below 500 px high the toolbar
        /// hides and its row drops from 30 to 0; below 450 px high the wave scrubber hides, but
        /// only while the setting shows it. For example, 900 x 480 keeps the status message and
        /// wave scrubber but removes the toolbar row.
        /// </summary>
        private void ResizingDone(object sender, EventArgs e)
        {
            // Stopping makes the debounce one-shot until the next SizeChanged restarts it.
            resizeTimer.Stop();

            Visibility newVisibility;

            newVisibility = ActualWidth < 820 ? Visibility.Collapsed : Visibility.Visible;
            if (newVisibility != statusMessage.Visibility)
                statusMessage.Visibility = newVisibility;

            newVisibility = ActualHeight < 500 ? Visibility.Collapsed : Visibility.Visible;
            if (newVisibility != toolBar.Visibility)
                toolBar.Visibility = newVisibility;

            if (ActualHeight < 500)
                toolBarRow.Height = new GridLength(0);
            else
                toolBarRow.Height = new GridLength(30);

            // When the setting is off its visibility is not touched, so a size change never shows
            // a hidden scrubber.
            if (ServiceBase.Settings.ShowWaveScrubber)
            {
                newVisibility = ActualHeight < 450 ? Visibility.Collapsed : Visibility.Visible;
                waveScrubber.Visibility = newVisibility;
            }

            if (IsVistaOrHigher && EnableGlassWindow)
            {
                ExcludeElementFromAeroGlass(mainGrid);
            }

            // A docked, non-auto-hidden bar re-reports its new size to the app bar code.
            UpdateDeskBarSize();
        }

        private void Workspace_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Stop then Start resets the 250 ms countdown, so a continuous drag keeps postponing
            // ResizingDone.
            resizeTimer.Stop();
            resizeTimer.Start();
        }

        private void Workspace_TextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed character is appended to the toolbar's search pattern, so typing anywhere
            // in the window builds up a search while the setting is on.
            if (Settings.StartSearchOnKeyDown)
            {
                toolBar.SearchPattern += e.Text;
            }

        }

        private void undockingTimer_Tick(object sender, EventArgs e)
        {
            // One try a tick: while activation is refused the timer keeps running, so the next tick
            // tries again, until Activated or MouseLeave stops it.
            Activate();
        }

        private void GlassWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            // Only a docked window starts the countdown; a floating window ignores hover.
            if (dockedEdge == ABEdge.NONE)
                return;

            undockingTimer.Start();
        }

        private void GlassWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            undockingTimer.Stop();
        }

        private void GlassWindow_Deactivated(object sender, EventArgs e)
        {
            // Losing activation collapses an auto-hidden docked window back to its strip through
            // Dock.
            Engine.Context.SignalUserInteraction();
            Dock();
        }

        private void GlassWindow_Activated(object sender, EventArgs e)
        {
            // Activation, by click or by the timer, expands through Undock and then stops the
            // timer so it no longer calls Activate.
            Engine.Context.SignalUserInteraction();
            Undock();
            undockingTimer.Stop();
        }

        /// <summary>
        /// CommandBindings go on the application's main window, while InputBindings go on this
        /// window; the gestures raise commands that route up to those bindings or to the
        /// CommandTarget set on them.
        /// </summary>
        private void RegisterCommands()
        {
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.ShowAboutBox, ShowAboutBoxCommand_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.ShowOptionsDialog, ShowOptionsDialogCommand_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.CrashApplication, CrashCommand_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.Search, SearchCommand_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.DockLeft, DockCommand_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.DockRight, DockCommand_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.Undock, DockCommand_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.CloseApplication, CloseCommand_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.ShowHelp, ShowHelpCommand_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.StopCommand));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.ToggleAutoPreview));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.RepeatCommand));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.OpenWindowsMixer, OpenWindowsMixerCommand_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.OpenWindowsCalculator, OpenWindowsCalculatorCommand_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.ToggleAutoHide, ToggleAutoHideCommand_Executed, ToggleAutoHide_CanExecute));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.OpenFolderInWindowsExplorer, OpenFolderInWindowsExploreCommand_Executed, OpenFolderInWindowsExploreCommand_CanExecuted));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.PinCustomFolder, PinCustomFolderCommand_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.StopPlayerOnLostFocus, StopPlayerOnLostFocusCommand_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.ToggleWaveScrubberVisibility, ToggleWaveScrubberVisibility_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.ShowBpmTapPad, ShowBpmTapPad_Executed));
            System.Windows.Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(CommandLibrary.GoBack, GoBack_Executed, GoBack_CanExecute));

            // Ctrl+L, Ctrl+R and Ctrl+U all reach DockCommand_Executed, which tells them apart by
            // the command.
            InputBindings.Add(new KeyBinding(CommandLibrary.DockLeft, new KeyGesture(Key.L, ModifierKeys.Control)));
            InputBindings.Add(new KeyBinding(CommandLibrary.DockRight, new KeyGesture(Key.R, ModifierKeys.Control)));
            InputBindings.Add(new KeyBinding(CommandLibrary.Undock, new KeyGesture(Key.U, ModifierKeys.Control)));
            InputBindings.Add(new KeyBinding(CommandLibrary.ShowHelp, new KeyGesture(Key.F1)));
            InputBindings.Add(new KeyBinding(CommandLibrary.CrashApplication, new KeyGesture(Key.F12)));
            InputBindings.Add(new KeyBinding(CommandLibrary.Search, new KeyGesture(Key.F3)));
            InputBindings.Add(new KeyBinding(CommandLibrary.RefreshView, new KeyGesture(Key.F5)));
            InputBindings.Add(new KeyBinding(CommandLibrary.ShowBpmTapPad, new KeyGesture(Key.F7)));
            InputBindings.Add(new KeyBinding(CommandLibrary.GoBack, new KeyGesture(Key.BrowserBack)));
            InputBindings.Add(new KeyBinding(CommandLibrary.GoBack, new KeyGesture(Key.Back)));
            // Each CommandTarget line applies to the binding added just before it (Count - 1), so
            // each Add and its target line must stay paired; Back goes to the toolbar and the
            // playback keys go to the player.
            InputBindings[InputBindings.Count - 1].CommandTarget = toolBar;
            InputBindings.Add(new KeyBinding(CommandLibrary.PlayCommand, new KeyGesture(Key.Space)));
            InputBindings[InputBindings.Count - 1].CommandTarget = player;
            InputBindings.Add(new KeyBinding(CommandLibrary.PrevinousCommand, new KeyGesture(Key.Up)));
            InputBindings[InputBindings.Count - 1].CommandTarget = player;
            InputBindings.Add(new KeyBinding(CommandLibrary.NextCommand, new KeyGesture(Key.Down)));
            InputBindings[InputBindings.Count - 1].CommandTarget = player;
            InputBindings.Add(new KeyBinding(CommandLibrary.ToggleAutoPreview, new KeyGesture(Key.A, ModifierKeys.Control)));
            InputBindings[InputBindings.Count - 1].CommandTarget = player;

        }

        private void GoBack_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Engine.Context.CanGoBack;
        }

        private void GoBack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Engine.Context.GoBack();
        }

        private void PinCustomFolderCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PinCustomPath dialog = new PinCustomPath();
            dialog.ShowDialog();

            // Anything but a true result leaves the pins unchanged; true pins dialog.Path and
            // refreshes the tree's pinned list.
            if (dialog.DialogResult.HasValue)
            {
                if (dialog.DialogResult.Value)
                {
                    Engine.Metadata.PinFolder(dialog.Path);
                    physicalView.tree.UpdatePinnedFolders();
                }
            }
        }

        private void ShowBpmTapPad_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // When the waveform is hidden the user is asked; Yes runs the toggle command, which
            // flips the setting and shows the scrubber. The tap pad opens either way, modeless and
            // owned by this window.
            if (!Settings.ShowWaveScrubber)
            {
                if (MessageBox.Show("BPM tap pad works best with the waveform view active. Do you want to show it now?",
                    Settings.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    CommandLibrary.ToggleWaveScrubberVisibility.Execute(null, this);
                }
            }

            tapPad.Show();
        }

        private void ToggleWaveScrubberVisibility_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Flips the stored setting and applies it at once; ResizingDone can still collapse the
            // scrubber later on a short window.
            ServiceBase.Settings.ShowWaveScrubber = !ServiceBase.Settings.ShowWaveScrubber;
            waveScrubber.Visibility = ServiceBase.Settings.ShowWaveScrubber ? Visibility.Visible : Visibility.Collapsed;
            if (IsVistaOrHigher && EnableGlassWindow)
            {
                ExcludeElementFromAeroGlass(mainGrid);
            }
        }

        private void StopPlayerOnLostFocusCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ServiceBase.Settings.StopPlayerOnWindowDeactivation = !ServiceBase.Settings.StopPlayerOnWindowDeactivation;
        }

        private void ToggleAutoHideCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Ixnerix.Breezer.Services.ServiceBase.Settings.AutoHideIfDocked = !Ixnerix.Breezer.Services.ServiceBase.Settings.AutoHideIfDocked;

            // Only switching on reapplies the current edge, which shrinks a docked window to 8 px;
            // switching off leaves the width as it is. If floating, UpdateDocking(NONE) just
            // restores the normal window chrome.
            if (Ixnerix.Breezer.Services.ServiceBase.Settings.AutoHideIfDocked)
            {
                UpdateDocking(dockedEdge);
            }
        }

        private void ShowHelpCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The help path is resolved against the process's current working directory.
            Process.Start(Path.Combine(Directory.GetCurrentDirectory(), "Help/index.html"));
        }

        private void CloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void OpenWindowsCalculatorCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Failure to start the process is shown in the info bar for 3 seconds instead of
                // propagating; while docked, ShowInfoBarMessage shows nothing.
                Process.Start("calc.exe");
            }
            catch
            {
                ShowInfoBarMessage("Can not open Windows calculator. Operating system error.", 3000);
            }
        }

        private void OpenWindowsMixerCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Process.Start("sndvol.exe");
            }
            catch
            {
                ShowInfoBarMessage("Can not open Windows mixer. Operating system error.", 3000);
            }
        }

        private void ToggleAutoHide_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OpenFolderInWindowsExploreCommand_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled when no folder is current; OpenCurrentFolderInWindowsExplorer checks the
            // same condition again.
            e.CanExecute = Engine.Context.CurrentFolder != null;
        }

        private void OpenFolderInWindowsExploreCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OpenCurrentFolderInWindowsExplorer();
        }

        private void OpenCurrentFolderInWindowsExplorer()
        {
            if (Engine.Context.CurrentFolder != null)
                Process.Start(Path.GetFullPath(Engine.Context.CurrentFolder.Path));
        }

        private void DockCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // One handler serves three commands; e.Command picks the edge, and NONE undocks.
            if (e.Command == CommandLibrary.DockRight)
            {
                UpdateDocking(ABEdge.RIGHT);
            }

            if (e.Command == CommandLibrary.DockLeft)
            {
                UpdateDocking(ABEdge.LEFT);
            }

            if (e.Command == CommandLibrary.Undock)
            {
                UpdateDocking(ABEdge.NONE);
            }
        }

        private void SearchCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            toolBar.SetFocusOnSearchBox();
        }


        private void CrashCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Always throws; F12 triggers it.
            throw new ApplicationException("Fail exception fired!");
        }

        private void ShowOptionsDialogCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            new Options().ShowDialog();
        }

        private void ShowAboutBoxCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            new About().ShowDialog();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The update check runs first unless this is the first run; then PrepareExit must
            // return true before window state is saved, otherwise closing is canceled.
            if (!Settings.FirstRun)
            {
                UpdateWindow.CheckForUpdates();
            }

            if (PrepareExit())
                SetSettings();
            else
                e.Cancel = true;

            base.OnClosing(e);
        }

        public bool PrepareExit()
        {
            // Clears any app bar docking with ABEdge.NONE; it returns true in every case, so
            // OnClosing always saves.
            AppBarFunctions.SetAppBar(this, ABEdge.NONE);

            return true;
        }

        public void SaveSettings()
        {
            Ixnerix.Breezer.Properties.Settings.Default.Save();
        }

        #endregion Private Methods

        #region Public Static Methods

        public static void ShowStatusMessage(string message)
        {
            // Marshals onto the window's dispatcher, so callers on other threads can use it; it
            // relies on instance having been set by the constructor.
            instance.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
             delegate
             {
                 instance.statusMessage.Content = message;
             }));
        }

        #endregion Public Static Methods

        #region Private Methods

        private void UpdateDocking(ABEdge edge)
        {
            // Docking to an edge first leaves Maximized and turns the window into a borderless,
            // topmost, fixed-size strip hidden from the taskbar.
            if (edge != ABEdge.NONE)
            {
                if (WindowState == System.Windows.WindowState.Maximized)
                {
                    WindowState = System.Windows.WindowState.Normal;
                }

                WindowStyle = WindowStyle.None;
                ShowInTaskbar = false;
                Topmost = true;
                ResizeMode = ResizeMode.NoResize;
            }

            if (edge == ABEdge.RIGHT || edge == ABEdge.LEFT)
            {
                AppBarFunctions.GetRegisterInfo(this);

                // Auto-hide starts the docked window as an 8 px strip; otherwise it takes the
                // stored docked width.
                if (Ixnerix.Breezer.Services.ServiceBase.Settings.AutoHideIfDocked)
                {
                    Width = 8;
                }
                else
                {
                    Width = Ixnerix.Breezer.Services.ServiceBase.Settings.DockedWindowWidth;
                }

                if (edge == ABEdge.LEFT)
                {
                    ((System.Windows.Controls.ToolTip)leftGrip.ToolTip).IsOpen = true;
                }
                else
                {
                    ((System.Windows.Controls.ToolTip)rightGrip.ToolTip).IsOpen = true;
                }

                // Both grips highlight while docked left or right; any other edge clears it.
                leftGrip.Highlight = rightGrip.Highlight = true;
            }
            else
            {
                leftGrip.Highlight = rightGrip.Highlight = false;
            }

            // The grip on the docked edge collapses and the other stays; NONE shows both.
            leftGrip.Visibility = edge == ABEdge.LEFT ? Visibility.Collapsed : Visibility.Visible;
            rightGrip.Visibility = edge == ABEdge.RIGHT ? Visibility.Collapsed : Visibility.Visible;

            // SetAppBar runs after width and style are set, and UpdateSize after it, so the
            // registered bar uses the new width; for NONE, normal chrome comes back only after the
            // bar is removed.
            AppBarFunctions.SetAppBar(this, edge);

            if (edge != ABEdge.NONE)
                AppBarFunctions.UpdateSize(this);

            if (edge == ABEdge.NONE)
            {

                WindowStyle = WindowStyle.SingleBorderWindow;
                ShowInTaskbar = true;
                Topmost = false;
                ResizeMode = ResizeMode.CanResize;
            }

            // Written last, so Dock, Undock and UpdateDeskBarSize see the new edge only once the
            // window is in place.
            dockedEdge = edge;
        }

        private void DoFirstRun()
        {
            double height = SystemParameters.FullPrimaryScreenHeight;
            double width = SystemParameters.FullPrimaryScreenWidth;

            // Centers the window on the primary screen: with a 1080 px screen height and a 600 px
            // window, Top = (1080 - 600) / 2 = 240.
            Top = (height - Height) / 2;
            Left = (width - Width) / 2;

            ServiceBase.Settings.LastUsageReportIdentity = Guid.NewGuid();

            // The collection is created if missing before the four standard folders are pinned.
            if (Settings.PinnedFolders == null)
            {
                Settings.PinnedFolders = new System.Collections.Specialized.StringCollection();
            }

            Engine.Metadata.PinFolder(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            Engine.Metadata.PinFolder(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            Engine.Metadata.PinFolder(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
            Engine.Metadata.PinFolder(Environment.GetFolderPath(Environment.SpecialFolder.CommonMusic));

            // FirstRun is cleared and saved before the driver choice and release notes, so if
            // those throw the setup is not repeated on the next start.
            Settings.FirstRun = false;
            SetSettings();

            if (IsVistaOrHigher)
            {
                ServiceBase.Settings.AudioDriver = "WASPI";
            }
            else
            {
                ServiceBase.Settings.AudioDriver = "DirectSound";
            }

            // Opens the release notes URL, with the identity appended, through the shell.
            Process.Start(Ixnerix.Breezer.Properties.Settings.Default.ReleaseNotesUrl + SharedFunctions.GetIdentityUri());
        }

        private void LoadSettings()
        {
            Rect rect = Ixnerix.Breezer.Properties.Settings.Default.WorkspaceWindowBounds;

            // A default all-zero Rect leaves the XAML size and position in place; the window state
            // is applied either way.
            if (rect != default(Rect))
            {
                Left = rect.Left;
                Top = rect.Top;

                Width = rect.Width;
                Height = rect.Height;
            }

            WindowState = Ixnerix.Breezer.Properties.Settings.Default.WorkspaceWindowState;
        }

        private void SetSettings()
        {
            // Bounds are stored only when floating and Normal, so docked strips and maximized
            // sizes never become the restored geometry; Save runs in every case.
            if (dockedEdge == ABEdge.NONE)
            {
                Ixnerix.Breezer.Properties.Settings.Default.WorkspaceWindowState = WindowState;
                if (WindowState == System.Windows.WindowState.Normal)
                {
                    Ixnerix.Breezer.Properties.Settings.Default.WorkspaceWindowBounds = new Rect(Left, Top, Width, Height);
                }
            }
            SaveSettings();
        }

        private void Undock()
        {
            // contentGrid is made visible even when floating, undoing Dock's collapse.
            contentGrid.Visibility = Visibility.Visible;

            if (dockedEdge == ABEdge.NONE)
                return;

            // Docked right with auto-hide, Left moves by the width gained: going from 8 px to a
            // 300 px docked width gives Left -= 292, which keeps the right edge fixed.
            if (AutoHide)
            {
                // Docked right, the window opens leftwards from the screen's edge.
                if (dockedEdge == ABEdge.RIGHT)
                    Left -= Ixnerix.Breezer.Services.ServiceBase.Settings.DockedWindowWidth - Width;
                Width = Ixnerix.Breezer.Services.ServiceBase.Settings.DockedWindowWidth;
            }
        }

        private void Dock()
        {
            if (dockedEdge == ABEdge.NONE)
                return;

            // Mirror of Undock: docked right, Left += Width - 8, so a 300 px window moves right by
            // 292 and stays flush with the edge as it shrinks to 8 px; the content is collapsed so
            // only the strip remains. Without auto-hide nothing changes.
            if (AutoHide)
            {
                if (dockedEdge == ABEdge.RIGHT)
                    Left += Width - 8;
                Width = 8;
                contentGrid.Visibility = Visibility.Collapsed;
            }
        }

        private void SetDockGripsToolTip(string tip)
        {
            leftGrip.ToolTip = rightGrip.ToolTip = tip;
        }

        private void UpdateDeskBarSize()
        {
            // This method skips auto-hidden bars, so their 8 px width is not reported from here;
            // floating windows have no bar to size.
            if (AutoHide || dockedEdge == ABEdge.NONE)
                return;

            AppBarFunctions.UpdateSize(this);
        }

        #endregion Private Methods

        #region Public-Static Methods

        public static void ShowInfoBarMessage(string message, int fadeOutMilliseconds)
        {
            // Ignored while docked. The text is posted to the dispatcher while the timer is
            // restarted directly; with a delay of 3000, the bar collapses 3 s after the latest
            // call.
            if (instance.dockedEdge != ABEdge.NONE)
            {
                return;
            }

            instance.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
               delegate
               {
                   instance.infoBar.Message = message;
               }));

            instance.infoBarHideTimer.Stop();
            instance.infoBarHideTimer.Interval = TimeSpan.FromMilliseconds(fadeOutMilliseconds);
            instance.infoBarHideTimer.Start();
        }

        #endregion Public-Static Methods

        #region Private Methods

        private void ResizeWindow(ResizeDirection direction)
        {
            // SendMessage blocks until the window procedure handles the message; wParam is 61440
            // plus the direction, so Right gives 61442.
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        // Reset the cursor on mouse move if the left button 
        // is not pressed
        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Cursor = Cursors.Arrow;
            }
        }

        private void OnDockingGripResize(object sender, MouseButtonEventArgs e)
        {
            // Acts only while docked. Width is read after SendMessage returns, and only widths
            // above 200 are kept as DockedWindowWidth, so the 8 px auto-hide strip never
            // overwrites it.
            if (dockedEdge == ABEdge.NONE)
                return;

            isDockingGripsDragging = true;
            DockingGrip grip = sender as DockingGrip;

            switch (grip.Side)
            {
                case Side.Left:
                    Cursor = Cursors.SizeWE;
                    ResizeWindow(ResizeDirection.Left);
                    break;
                case Side.Right:
                    Cursor = Cursors.SizeWE;
                    ResizeWindow(ResizeDirection.Right);
                    break;
            }

            if (Width > 200)
            {
                ServiceBase.Settings.DockedWindowWidth = Width;
            }
        }

        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            // Floating windows keep the default cursor; both sides use the same horizontal resize
            // cursor.
            if (dockedEdge == ABEdge.NONE)
                return;

            DockingGrip grip = sender as DockingGrip;

            switch (grip.Side)
            {
                case Side.Left:
                    Cursor = Cursors.SizeWE;
                    break;
                case Side.Right:
                    Cursor = Cursors.SizeWE;
                    break;
            }
        }

        private void grips_DockRequested(object sender, EventArgs e)
        {
            // Any grip undocks a docked window; when floating, leftGrip docks left and every other
            // sender docks right.
            if (dockedEdge != ABEdge.NONE)
            {
                UpdateDocking(ABEdge.NONE);
            }
            else
            {
                if (sender == leftGrip)
                {
                    UpdateDocking(ABEdge.LEFT);
                }
                else
                {
                    UpdateDocking(ABEdge.RIGHT);
                }
            }
        }

        #endregion Private Methods
        #region License check

        /// <summary>
        /// Check the license of the user.
        /// </summary>
        private void CheckLicense()
        {
            try
            {
                SharedFunctions.CheckLicense(false);

                // Status is read after CheckLicense(false); a tampered or missing license shuts
                // down at once.
                if (SharedFunctions.GetLicenseStatus() == LicenseStates.LicenseTampered || SharedFunctions.GetLicenseStatus() == LicenseStates.LicenseNotFound)
                {
                    Application.Current.Shutdown();
                    return;
                }

                // An expired beta offers the download page and then shuts down, whichever button
                // is pressed.
                if (SharedFunctions.GetLicenseStatus() == LicenseStates.BetaExpired)
                {
                    if (MessageBox.Show("The beta program for Breezer has ended. Do you want to go to the Ixnerix's web site to download the final version of Breezer?",
                        Ixnerix.Breezer.Properties.Settings.Default.ProductName, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        Process.Start(Ixnerix.Breezer.Properties.Settings.Default.BetaExpirationUri);
                    }

                    Application.Current.Shutdown();
                    return;
                }
            }
            catch (ApplicationException)
            {
                // An ApplicationException from the check ends the application with exit code -100
                // and no message.
                Application.Current.Shutdown(-100);
            }
            catch (Exception ex)
            {
                // Any other failure shows a message, then rethrows wrapped in
                // ApplicationException, which leaves OnLoaded because the call there is not
                // guarded.
                SharedFunctions.ShowErrorBox("There was an error reading the license information. The application will now quit, but before an error report that you can send to Ixnerix Software will be generated.");
                throw new ApplicationException("License error", ex);
            }
        }

        #endregion License check
        #region API Calls

        /// <summary>
        /// Used by ResizeWindow with hwndSource.Handle.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        #endregion API Calls
    }
}
