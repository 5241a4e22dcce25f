using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Windows.Interop;
using System.ComponentModel;
using System.Windows.Threading;
using Ixnerix.Shared;
using System.Deployment.Application;
using Microsoft.Win32;

namespace Ixnerix.reView
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Lista dei file recenti, il file aperto più di recente è in cima alla lista
		/// </summary>
		public ObservableCollection<string> RecentFiles
		{
			get { return (ObservableCollection<string>)GetValue(RecentFilesProperty); }
			set { SetValue(RecentFilesProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="RecentFiles"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RecentFilesProperty =
		DependencyProperty.Register("RecentFiles", typeof(ObservableCollection<string>), typeof(MainWindow), new UIPropertyMetadata(new ObservableCollection<string>()));

        /// <summary>
        /// Messaggio corrente
        /// </summary>
        public OutlookStorage.Message Message
        {
            get { return (OutlookStorage.Message)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Message"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(OutlookStorage.Message), typeof(MainWindow), new UIPropertyMetadata(null, new PropertyChangedCallback(MessageChangedCallback)));

        private bool isDragging = false;
        private Point dragStartPoint;

        /// <summary>
        /// Cambiando il messaggio visualizzato aggiorno la barra del titolo
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void MessageChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            // The viewer always mirrors Message, including null. The title changes only when a
            // message is present.
            MainWindow wnd = (MainWindow)sender;
            wnd.mailViewer.Message = wnd.Message;
            if (wnd.Message != null)
                wnd.Title = string.Format(wnd.Settings.WindowTitle, wnd.Message.Subject);
        }

        /// <summary>
        /// Allegato selezionato. è utilizzata marginalmente per selezionare l'allegato da estrarre
        /// in automatico nelle operazioni di apertura allegato.
        /// </summary>
        public OutlookStorage.Attachment SelectedAttachment
        {
            get { return (OutlookStorage.Attachment)GetValue(SelectedAttachmentProperty); }
            set { SetValue(SelectedAttachmentProperty, value); }
        }
        public static readonly DependencyProperty SelectedAttachmentProperty = DependencyProperty.Register("SelectedAttachment", typeof(OutlookStorage.Attachment), typeof(MailViewer), new UIPropertyMetadata(null, null));

        /// <summary>
        /// Impostazioni applicazione
        /// </summary>
        Ixnerix.reView.Properties.Settings Settings
        {
            get { return Ixnerix.reView.Properties.Settings.Default; }
        }

		public MainWindow()
		{
			this.InitializeComponent();

			if (Settings.RecentFiles == null)
				Settings.RecentFiles = new System.Collections.Specialized.StringCollection();

			Focus();
		}

		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			// Loaded can fire more than once, so the handler detaches itself to run its setup only
			// on the first load.
			Loaded -= Window_Loaded;
			WireEvents();
			LoadSettings();
			UpdateViewModeButtonStates();
			ManageAeroTransparency();

			try
			{
				SharedFunctions.CheckLicense(false);

				if (SharedFunctions.GetLicenseStatus() == (int)LicenseStatus.Expired || SharedFunctions.GetLicenseStatus() == (int)LicenseStatus.NotGenuine)
				{
					SharedFunctions.ShowErrorMessage(
						"Your trial period has ended. Visit Ixnerix Software web site to learn more. The application will now exit.",
						string.Empty);

					Application.Current.Shutdown();
				}
				else if (SharedFunctions.GetLicenseStatus() == (int)LicenseStatus.BetaExpired) {
					if (MessageBox.Show(
						"The beta program for reView has ended. Do you want to go to the Ixnerix's web site to download the final version of reView?", 
						Settings.ProductName, MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
							Process.Start(Settings.BetaExpirationUri);
					}

					Application.Current.Shutdown();
				}
			}
			// Cambia il codice di uscita in "Event handler did not handle the event within the require period"
			// e non si visualizza l'avviso dell'errore interno (es. di validazione licenza)
			catch (System.ApplicationException) {
				// The ApplicationException thrown at line 221 comes from a sibling catch block, so
				// it is not caught here and leaves the handler.
				Application.Current.Shutdown(-100);
			}
			catch (Exception ex)
			{
				SharedFunctions.ShowErrorBox(
					"An error has occured (license status read). The application will now quit, but before an error report that you can send to Ixnerix Software will be generated.");

				throw new ApplicationException("License error", ex);
            }

			// An expired trial, a licence that is not genuine or an ended beta shuts down: nothing more is done.
			if (SharedFunctions.GetLicenseStatus() == (int)LicenseStatus.Expired || SharedFunctions.GetLicenseStatus() == (int)LicenseStatus.NotGenuine
				|| SharedFunctions.GetLicenseStatus() == (int)LicenseStatus.BetaExpired)
				return;

			#region (Cracks Check) Aggiorno un contatore nel caso l'installazione in trial sia cracked
			
			// Invio massimo 5 volte nel caso il sistema sia una versione cracked
			// se sono passati più di 25 giorni dall'installazione invio un rapporto
			if (Settings.MailCounter < 5 &&
				SharedFunctions.GetLicenseStatus() == (int)LicenseStatus.Trial &&
				Settings.UpdateFirstCheck != DateTime.MinValue && 
				(DateTime.Now - Settings.UpdateFirstCheck) > TimeSpan.FromDays(25))
			{
				MailDaemon daemon = MailDaemon.GetDaemon();
				
				daemon.DestinationAddess = "support@vendor.example";
				daemon.Subject = "reView License (may be) cracked";
				daemon.Body = string.Format("Now: {0} install date: {1} UID: {2} {3}", DateTime.Now, Settings.UpdateFirstCheck, Environment.UserName, SharedFunctions.GetIdentityUri()); 

				try
				{
					daemon.Send();
				}
				catch
				{
				}

				Settings.MailCounter = Settings.MailCounter + 1;
			}

			#endregion

			if (Settings.IsFirstRun)
			{
				// posiziona la finestra in modo che sia visibile appena viene lanciato l'applicativo
				double screenHeight = SystemParameters.FullPrimaryScreenHeight;
				double screenWidth = SystemParameters.FullPrimaryScreenWidth;

				// This centres the window on the primary screen. With a 1920x1080 screen and an
				// 800x600 window, Left is 560 and Top is 240.
				Top = (screenHeight - Height) / 2.0;
				Left = (screenWidth - Width) / 2.0;

				// Only an explicit No skips registration. Any other result registers the
				// extension.
				if (MessageBox.Show("This seems the first time you lauch reView. Do you want to register the file extension *.msg (Outlook e-mail files) with reView? You can do that later in the program options.\r\n\r\nThis action requires administrative privileges.",
					Settings.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.No) {
					SharedFunctions.RegisterFileExtensions();
				}

				// This stores the first-run time, which the trial check above measures its 25 days
				// from.
				Settings.UpdateFirstCheck = DateTime.Now;
				Settings.IsFirstRun = false;
				Settings.Save();

                // mi collego al disclaimer per informare l'utente sul funzionamento della licenza
                try
				{
					Process.Start(Settings.ReleaseNotesUrl + SharedFunctions.GetIdentityUri());
				}
				catch
				{
				}
			}
			else
			{
				foreach (string filename in Settings.RecentFiles)
					this.RecentFiles.Add(filename);

				// controlla se l'estensione è associata a reView.
				if (Settings.CheckFileAssociation) {
					RegistryKey CR = Registry.ClassesRoot;
					string regpathroot = @".msg";  // Base Reg Path
					bool regcheck = false;
					try {
						// Any existing .msg key counts as associated, whatever it points to. A
						// registry read error also counts as associated, so the prompt appears
						// only when the key is missing.
						using (RegistryKey k = CR.OpenSubKey(regpathroot))
							if (k == null)	// it doesn't really exist.
								regcheck = false;
							else
								regcheck = true;
					}
					catch (Exception) {
						regcheck = true;
					}
					if (!regcheck) {
						if (MessageBox.Show(
							"It appears that the *.msg (Outlook e-mail files) extension was not associated with reView, do you want to associate now?\r\n\r\nThis action requires administrative privileges.",
							Settings.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.No) {
							SharedFunctions.RegisterFileExtensions();
						}
					}
				}
			}

			// A message may already be set by the time this runs, in which case the command line
			// is ignored.
			if (Message == null) TryToOpenFromCommandLine();
		}

		/// <summary>
		/// Aggancia eventi
		/// </summary>
		private void WireEvents()
		{
            SizeChanged += MainWindow_SizeChanged;
            attachmentsList.MouseUp += attachmentsList_MouseUp;
            PreviewDragEnter += MainWindow_PreviewDragEnter;
            // The read-only text view refuses drops on DragOver, so the window answers it too.
            PreviewDragOver += MainWindow_PreviewDragEnter;
            PreviewDrop += MainWindow_PreviewDrop;

            attachmentsList.PreviewMouseDown += new MouseButtonEventHandler(AttachmentsList_PreviewMouseDown);
            attachmentsList.PreviewMouseMove += new MouseEventHandler(AttachmentsList_PreviewMouseMove);

            LocationChanged += new EventHandler(MainWindow_LocationChanged);
            Closing += new CancelEventHandler(MainWindow_Closing);
		}

		/// <summary>
		/// Alla chiusura salva le impostazioni
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void MainWindow_Closing(object sender, CancelEventArgs e)
		{
			// The window is hidden first, so it disappears while the settings are saved and the
			// update check runs.
			Hide();

			// salva la lista dei file recenti
			Settings.RecentFiles.Clear();

			int n = 0;
            foreach (string message in RecentFiles)
			{
				if (Settings.RecentFiles.Count == 0)
					Settings.RecentFiles.Add(message);
				else
					Settings.RecentFiles.Insert(Settings.RecentFiles.Count, message);

				n++;

				if (n > 25)
					break;
			}

			// lancia una ricerca dell'aggiornamento ora, il motivo del controllo a questo
			// punto è che in questo modo lo script di aggiornamento non è lanciato mentre
			// l'applicazione è ancora in esecuzione.
			if (!Settings.IsFirstRun)
				UpdateWindow.CheckForUpdates();

			// salva le impostazioni con le proprietà impostate in questa istanza
			Ixnerix.reView.Properties.Settings.Default.Save();
		}

		/// <summary>
		/// Chiude il popup nel caso la finestra cambi posizione
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            // The popup does not follow the window when it moves, so it is closed instead.
            recentFilesPopup.IsOpen = false;
		}

        /// <summary>
        /// Sposta l'allegato attuale quando il pulsante del mouse viene premuto e si lavora nell'area
        /// dell'allegato.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AttachmentsList_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (Message == null || Message.Attachments.Count == 0)
                return;

            // A left-button drag may always start. A right-button drag starts only when no drag is
            // already running.
            if (e.LeftButton == MouseButtonState.Pressed || (e.RightButton == MouseButtonState.Pressed && !isDragging))
            {

                Point position = e.GetPosition(null);

                // The start point is recorded only on a left press, so a right-button drag
                // measures its distance from the last left press.
                if (Math.Abs(position.X - dragStartPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - dragStartPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    StartDrag(e);
                }
            }
        }

        /// <summary>
        /// Lancia una nuova istanza dell'applicazione
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void SpawnNewInstanceCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			SharedFunctions.SpawnNewInstance();
		}

        /// <summary>
        /// Salva il punto di origine del mouse
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		 void AttachmentsList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                dragStartPoint = e.GetPosition(null);

            // Marking the right press as handled stops the list from acting on it, so a
            // right-button drag can begin without a context action.
            if (e.ChangedButton == MouseButton.Right)
			    e.Handled = true;
        }

        private void MainWindow_PreviewDrop(object sender, DragEventArgs e)
        {
            // Only the first dropped file opens in this window. The others are passed to the
            // shell, which opens each one with its associated program.
            string[] filenames = (string[])e.Data.GetData(DataFormats.FileDrop, true);
            if (filenames == null)
                return;
			
			for (int i = 0; i < filenames.Length; i++) {
				if (i == 0)
					OpenMessage(filenames[i]);
				else 
					Process.Start(filenames[i]);
			}

            e.Handled = true;
        }

        private void MainWindow_PreviewDragEnter(object sender, DragEventArgs e)
        {
			bool isValid = false;
			
			// l'oggetto trascinato è composto da uno o più oggetti, i file fisici
			if (e.Data.GetDataPresent(DataFormats.FileDrop, true)) {
				string[] filenames = (string[])e.Data.GetData(DataFormats.FileDrop, true);
				
				// controllo che almeno uno dei file trascinati su reView
				// sia un messaggio di Outlook.
				foreach (string f in filenames) {
					// The extension check is case-sensitive, so "A.MSG" does not enable the drop.
					// One .msg among several files is enough to accept the drop.
					if (System.IO.Path.GetExtension(f) == ".msg") {
						isValid = true;
						break;
					}
				}
			}
			
			if (isValid)
				e.Effects = DragDropEffects.All;
            else
                e.Effects = DragDropEffects.None;

			e.Handled = true;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			if (Settings.Beta && Settings.ShowCallToActionWindow)
			{
				new CallToAction().ShowDialog();
			}

			// This is cleared again on close, so a first run that skipped Loaded is still not
			// repeated.
			Settings.IsFirstRun = false;
			PersistWindowLayout();
			base.OnClosing(e);
		}

        private void attachmentsList_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Each left-button release on the list opens the selected attachment. The command does
            // nothing while there is no selection.
            if (e.ChangedButton == MouseButton.Left)
                Commands.OpenAttachment.Execute(null, this);
        }
		
		private void AttachmentCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (SelectedAttachment != null);
        }

        private void SaveAllAttachmentsCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With exactly one attachment, Save All stays disabled and the single Save command
            // covers that case.
            e.CanExecute = (Message != null && Message.Attachments.Count > 1);
        }

        private void ToggleViewerModeCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
			// NB: questo comando contiene il CommandParameter per indicare ai metodi
			// della classe MessageViewer quale mode iniziare ad utilizzare 
			mailViewer.SetViewingMode(Convert.ToString(e.Parameter));
			// The toggle buttons are re-synced after every mode change, so exactly the button for
			// the current mode is checked.
			UpdateViewModeButtonStates();
        }

		private void UpdateViewModeButtonStates()
        {
			foreach (object c in viewingModeButtonStack.Children) {
				if (c is ToggleButton) {
					ToggleButton tb = c as ToggleButton;
					if (mailViewer.CurrentViewMode == Convert.ToString(tb.CommandParameter))
						tb.IsChecked = true;
					else
						tb.IsChecked = false;
				}
			}
        }

        private void SaveAllAttachmentsCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            SharedFunctions.SaveAllAttachments(Message, null);
        }

		private void SaveAttachmentCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			// Until the save returns the name written, the message names the attachment.
			string filename = SelectedAttachment.Filename;

			try
			{
				filename = SharedFunctions.SaveAttachment(SelectedAttachment, null);
			}
			catch (Exception ex) {
				SharedFunctions.ShowErrorMessage(string.Format("Can not save the attachment '{0}'. {1}", filename, ex.Message), string.Empty);
			}
		}
		
		private void OpenRecentCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter == null) {
				// The toolbar button sends no parameter and only opens the popup. Each popup item
				// sends its own path.
				recentFilesPopup.IsOpen = true;
				return;
			}

            OpenMessage(e.Parameter as string);
        }
		
		private void OpenAttachmentCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				SharedFunctions.OpenAttachment(SelectedAttachment);
			}
			catch (Exception ex)
			{
				SharedFunctions.ShowErrorMessage("Can not open the attachment. " + ex.Message, string.Empty);
			}
		}

		void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			ManageAeroTransparency();
		}
		
		/// <summary>
		/// Carica le impostazioni salvate per questa istanza
		/// </summary>
		private void LoadSettings()
		{
			Rect r = Ixnerix.reView.Properties.Settings.Default.WorkspaceWindowBounds;
			// A default Rect means no bounds were ever saved, so the XAML size is kept.
			if (r != default(Rect))
			{
				this.Left = r.Left;
				this.Top = r.Top;
				this.Width = r.Width;
				this.Height = r.Height;
			}

            WindowState = Ixnerix.reView.Properties.Settings.Default.WorkspaceWindowState;
        }

		/// <summary>
		/// Salva lo stato di questa istanza
		/// </summary>
		private void PersistWindowLayout()
		{
            Ixnerix.reView.Properties.Settings.Default.WorkspaceWindowState = WindowState;
            // Bounds are saved only in the Normal state, so maximised or minimised sizes never
            // replace the restore size.
            if (WindowState == WindowState.Normal)
            {
                Ixnerix.reView.Properties.Settings.Default.WorkspaceWindowBounds = new Rect(this.Left, this.Top, this.Width, this.Height);
            }
		}

		private void CheckCommandLine()
		{
			if (App.CommandLineArguments.Length == 0)
				ApplicationCommands.Open.Execute(true, this);
		}

		/// <summary>
		/// Prova ad aprire il file presente nella command line
		/// </summary>
		private void TryToOpenFromCommandLine()
		{
			bool isClickOnce = false;

			#region È stata effettuata l'installazione con ClickOnce?
			try
			{
				// Reading this outside a ClickOnce deployment can throw. A failure leaves
				// isClickOnce false.
				isClickOnce = ApplicationDeployment.IsNetworkDeployed;
			}
			catch {
			}
			#endregion

			#region Ottengo gli argomenti dalla linea di comando: ClickOnce o semplice exe
			// ClickOnce delivers the file in the activation data. A plain launch puts the exe path
			// at index 0.
			string[] args = isClickOnce ?
				AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData
				: Environment.GetCommandLineArgs();
			#endregion

			#region Apro il file passato sulla linea di comando
			try
			{
				// ClickOnce: il file è il primo dei dati di attivazione
				if (isClickOnce && args[0].EndsWith(".msg", StringComparison.InvariantCultureIgnoreCase) == true) {
	  					OpenMessage(args[0]); return;
	  					}
	  					
	  			// altrimenti:	
				if (!isClickOnce && args.Length > 1) {
						// For a plain launch, args[1] is the first real argument. Any later
						// arguments are ignored.
						OpenMessage(args[1]); return;
						}

				// nessun file specificato
   				if (Settings.AskForFileOnLauch) 
   					ApplicationCommands.Open.Execute(null, this);
				}
				catch
				{
					if (Settings.AskForFileOnLauch)
  						ApplicationCommands.Open.Execute(null, this);
				}
			#endregion
		}

        /// <summary>
        /// Apre il messaggio specificato
        /// </summary>
        /// <param name="filename">Percorso file messaggio</param>
        private void OpenMessage(string filename)
		{
			// Mostro un messaggio all'utente se il file non esiste.
			try
			{
				if(File.Exists(filename))
				{
					// The assignment fires MessageChangedCallback, which updates the viewer and
					// the title.
					Message = new OutlookStorage.Message(filename);

                    // mostra nuovamente le intestazioni se chiuse
                    subjectText.Visibility = Visibility.Visible;
                    headBox.Visibility = Visibility.Visible;

                    #region aggiornamento list file aperti

                    // An existing entry is moved to the top rather than duplicated. With a maximum
                    // of 10, opening an eleventh file drops the oldest entry.
                    if (RecentFiles.Contains(filename))
                    {
                        RecentFiles.RemoveAt(RecentFiles.IndexOf(filename));
                    }
                    RecentFiles.Insert(0, filename);

                    if (RecentFiles.Count > Settings.RecentFilesMaxCount)
                    {
                        RecentFiles.RemoveAt(RecentFiles.Count - 1);
                    }

                    #endregion
                }
				else
					MessageBox.Show(
						String.Format("The file '{0}' can not be found.", filename),
						Settings.ProductName,
						MessageBoxButton.OK,
						MessageBoxImage.Warning);
			}
			catch (Exception e) {
				SharedFunctions.ShowErrorMessage(string.Format("Can not read the file: '{0}'.\r\n\r\n{1}", filename, e.Message), string.Empty);
				
				// Clearing Message also clears the viewer through the callback. The title keeps
				// the previous subject, because the callback sets it only for a non-null message.
				Message = null;
                headBox.Visibility = Visibility.Visible;
			}
		}
		
		private void ManageAeroTransparency()
		{
			try
			{
				IntPtr hwnd = new WindowInteropHelper(this).Handle;
				HwndSource MainWindowSource = HwndSource.FromHwnd(hwnd);
				// A fully transparent composition background lets the extended glass frame show
				// through.
				MainWindowSource.CompositionTarget.BackgroundColor = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);

				System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(hwnd);

				float dpiX = g.DpiX;
				float dpiY = g.DpiY;
				g.Dispose();

				NonClientRegionAPI.MARGINS margins = new NonClientRegionAPI.MARGINS();
				// Margins are in device pixels, so the 96-dpi value is scaled. At 144 dpi, 5 * 1.5
				// = 7.5, which Convert.ToInt32 rounds to 8.
				margins.cxLeftWidth = System.Convert.ToInt32(5 * (dpiX / 96));
				margins.cxRightWidth = System.Convert.ToInt32(5 * (dpiX / 96));
				// The header and attachment heights are measured after layout, so this runs again
				// on every size change.
				margins.cyTopHeight = System.Convert.ToInt32((int)(header.ActualHeight + 5) * (dpiY / 96));
				margins.cyBottomHeight = System.Convert.ToInt32((int)(attachments.ActualHeight + 4) * (dpiY / 96));

				NonClientRegionAPI.DwmExtendFrameIntoClientArea(MainWindowSource.Handle, ref margins);
			}
			catch (DllNotFoundException)
			{
				// Where the DWM library is absent, a plain white background replaces the glass.
				Application.Current.MainWindow.Background = System.Windows.Media.Brushes.White;
			}
		}

        /// <summary>
        /// Comando OPEN
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog()
            {
                Title = "Open message",
                Filter = "Outlook message files (*.msg)|*.msg",
                Multiselect = true
            };

            bool? result = dlg.ShowDialog();
            // A null result returns before the glass margins are refreshed.
            if (result == null) return;

            if (result == true)
            {
                try
                {
                    // apro in questa istanza il primo messaggio
                    OpenMessage(dlg.FileNames[0]);
                }
                catch (Exception ex)
                {
                    SharedFunctions.ShowErrorMessage("Can not open the file. " + ex.Message, string.Empty);
                }

                // apro in nuove istanze gli altri messaggi
                for (int n = 1; n < dlg.FileNames.Length; n++)
                {
                    // Files after the first are handed to the shell, which opens each one through
                    // its associated program.
                    Process.Start(dlg.FileNames[n]);
                }
            }

            ManageAeroTransparency();
        }

        private void CopySenderAddress_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            System.Windows.Clipboard.SetText(Message.SenderMailAddress);
        }

        private void CopyAllAddresses_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string addresses = Message.SenderMailAddress + "; ";

            foreach (OutlookStorage.Recipient rcpt in Message.Recipients)
            {
                addresses += rcpt.Email + "; ";
            }
            System.Windows.Clipboard.SetText(addresses);
        }

        private void Properties_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Options options = new Options();
            options.Owner = this;
            options.ShowDialog();
        }

        private void DocumentRelatedCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (Message != null);
        }

        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SharedFunctions.Save(Message);
        }

        private void ReplyToAllCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            SharedFunctions.ReplyToAll(Message);
        }

        private void ReplyToAllCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Message == null)
            {
                e.CanExecute = false;
                return;
            }

            // Reply to all is offered only when there is more than one recipient.
            e.CanExecute = (Message.Recipients.Count > 1);
        }

        private void ReplyCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            SharedFunctions.Reply(Message);
        }

        private void ReplyCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Message == null)
            {
                e.CanExecute = false;
                return;
            }

            // Reply requires a sender address that passes the e-mail check, not just any non-null
            // message.
            e.CanExecute = SharedFunctions.IsValidEmail(Message.SenderMailAddress);
        }

        private void Print_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            mailViewer.Print();
        }

        private void PrintPreview_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            mailViewer.PrintPreview();
		}
		
		private void Help_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			new About().ShowDialog();
		}


        #region Drag & Drop
        /// <summary>
        /// Trascina l'allegato selezionato
        /// </summary>
        /// <param name="e"></param>
        private void StartDrag(MouseEventArgs e)
        {
            // Se non ci sono allegati non faccio nulla
            if (SelectedAttachment == null) return;

            // 1. scrive l'attachment come file temporaneo nella cartella di anteprima
            string targetFilename = System.IO.Path.Combine(App.AttachmentPreviewFolder, System.IO.Path.GetFileName(SelectedAttachment.Filename));
            // Combining with "." and trimming separators makes "C:\Temp\Prev\" and "C:\Temp\Prev"
            // compare equal. The comparison ignores case, as Windows paths do.
            string previewFolder = System.IO.Path.GetFullPath(System.IO.Path.Combine(App.AttachmentPreviewFolder, "."))
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            string targetFolder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(targetFilename));
            // The attachment name comes from the message file, so it is reduced to its last
            // segment and the resolved folder must equal the preview folder. For example,
            // "..\x.exe" becomes "x.exe"; anything that still resolves elsewhere stops the drag
            // before any byte is written.
            if (targetFolder == null || !string.Equals(targetFolder.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar), previewFolder, StringComparison.OrdinalIgnoreCase))
                return;

            // This is set before the modal DoDragDrop loop. While it is true, a right-button move
            // cannot start a second drag, because AttachmentsList_PreviewMouseMove checks it.
            isDragging = true;

            try
            {
                System.IO.File.WriteAllBytes(targetFilename, SelectedAttachment.Data);
            }
            catch (Exception ex)
            {
                // Nothing is dragged: the flag drops, so a later drag can start.
                isDragging = false;
                SharedFunctions.ShowErrorMessage("Can not drag the attachment. " + ex.Message, string.Empty);
                return;
            }

            // 2. prepara il DataOject
            string[] filenames = new string[1];
            filenames[0] = targetFilename;

            // assegno i dati in modo da potersi anche trascinare sul desktop
            DataObject dataObject = new DataObject(DataFormats.FileDrop, filenames);

            if (dataObject != null)
            {
                DragDropEffects dde = DragDropEffects.Copy;

                // A right-button drag offers every effect, so the drop target can choose. A
                // left-button drag only copies.
                if (e.RightButton == MouseButtonState.Pressed)
                    dde = DragDropEffects.All;

                // 3. trascina il File
                DragDrop.DoDragDrop(attachmentsList, dataObject, dde);
            }

            isDragging = false;
        }

		#endregion
	}

}
