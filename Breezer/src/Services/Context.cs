using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Microsoft.Win32;
using NAudio.Wave;
using Ixnerix.Breezer.Decoders;

namespace Ixnerix.Breezer.Services {
	public class Context : ServiceBase, IDisposable {
		const string unknown = "Unknown";
		private bool cancelSearch;
		private bool searchInProgress;

		#region Dependency Properties

		public static readonly DependencyProperty SearchPatternProperty = DependencyProperty.Register("SearchPattern", typeof(string), typeof(Context), new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(SearchPatternChangedCallback)));
		public string SearchPattern {
			get { return (string)GetValue(SearchPatternProperty); }
			set { SetValue(SearchPatternProperty, value); }
		}

		private static void SearchPatternChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
		}

		public event EventHandler SearchStarted;
		public event EventHandler SearchCancelled;
		public event EventHandler SearchCompleted;

		#region Search routines

		/// <summary>Cancel search on user request.</summary>
		public void CancelSearch() {
			cancelSearch = true;
			EventHandler handler = SearchCancelled;
			if (handler != null) { handler(this, EventArgs.Empty); }

			// When this setting is on, the listing of the current folder is reloaded in place of
			// the partial search results.
			if (Settings.RestorePrevinousViewOnSearchCancelled) {
				GetFolderItems(CurrentFolder);
			}
		}

		/// <summary> Fired when user clicks Search buton
		/// </summary>
		public ObservableCollection<FileSystemItem> RunSearch(string searchPattern) {
			// An empty pattern leaves the current listing untouched.
			if (string.IsNullOrEmpty(searchPattern)) {
				return CurrentFileView;
			}
			CurrentFileView.Clear();
			Workspace.ShowStatusMessage("Starting search for " + searchPattern);

			// A "raw:" prefix passes the rest to Directory.GetFiles unchanged. Any other text is
			// wrapped in '*' for a substring match, so "kick" becomes "*kick*".
			if (searchPattern.StartsWith("raw:")) {
				searchPattern = searchPattern.Substring(4);
			} else {
				if (!searchPattern.StartsWith("*")) {
					searchPattern = "*" + searchPattern;
				}

				if (!searchPattern.EndsWith("*")) {
					searchPattern += "*";
				}
			}

			if (CurrentFolder == null) {
				Workspace.ShowInfoBarMessage("Choose a folder before starting a search", 5000);
			} else {
				RunSearch(CurrentFolder.Path, searchPattern, new AddFileToViewDelegate(AddItemToCollection), CurrentFileView);
			}

			return CurrentFileView;
		}

		private delegate void RunSearchDelegate(string root, string searchPattern, AddFileToViewDelegate addFileToCollectionDelegate, ObservableCollection<FileSystemItem> list);

		/// <summary>  </summary>
		/// <param name="root"></param> <param name="searchPattern"></param>
		/// <param name="addFileToCollectionDelegate"></param>
		/// <param name="list"></param>
		private void RunSearch(string root, string searchPattern, AddFileToViewDelegate addFileToCollectionDelegate, ObservableCollection<FileSystemItem> list) {
			// A running search is cancelled before a new one starts. The new one waits in
			// RunSearchAsync until the flag drops.
			if (searchInProgress) {
				CancelSearch();
			}
			EventHandler handler = SearchStarted;
			if (handler != null) { handler(this, EventArgs.Empty); }

			RunSearchDelegate act = new RunSearchDelegate(RunSearchAsync);
			act.BeginInvoke(root, searchPattern, addFileToCollectionDelegate, list, ProcessSearchAsyncCallback, act);
		}

		/// <summary>  </summary>
		/// <param name="root"></param> <param name="searchPattern"></param>
		/// <param name="addItemToFileCollectionDelegate"></param>
		/// <param name="list"></param>
		private void RunSearchAsync(string root, string searchPattern, AddFileToViewDelegate addItemToFileCollectionDelegate, ObservableCollection<FileSystemItem> list) {
			// Searches run one at a time. This polls every 100 ms until the previous search clears
			// searchInProgress.
			while (searchInProgress) // wait for any search to finish
			{
				autoSearchEvent.WaitOne(100);
			}
			searchInProgress = true;
			// A cancel that came when no search ran, or as the last one ended, is not for this one.
			cancelSearch = false;
			try {
				foreach (var item in Search(root, searchPattern)) {
					MediaFile node = null;
					this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
						node = new MediaFile(item);
					}));
					ScanFile(ref node);
					dispatcher.BeginInvoke(DispatcherPriority.Normal, addItemToFileCollectionDelegate, list, new object[] { node });
				}
			} catch {
				throw;
			} finally {
				searchInProgress = false;
			}
		}

		/// <summary> Processes all directories and subdirectories for files which match the searchPattern. This code cannot fail.
		/// </summary>
		/// <param name="root"></param> <param name="searchPattern"></param>
		private IEnumerable<string> Search(string root, string searchPattern) {
			// A breadth-first walk over the folders. Folders that fail to list files or subfolders
			// are skipped rather than ending the search.
			Queue<string> pendingItems = new Queue<string>();
			pendingItems.Enqueue(root);
			string currentRoot;
			string[] tmpStrings = null;

			while (pendingItems.Count > 0) {
				// The flag is reset when it is consumed, so the next search is not cancelled at
				// once.
				if (cancelSearch) { cancelSearch = false; break; }

				currentRoot = pendingItems.Dequeue();

				// return matching the search pattern files for this folder
				tmpStrings = null;
				try {
					tmpStrings = Directory.GetFiles(currentRoot, searchPattern);
					Workspace.ShowInfoBarMessage(SharedFunctions.TruncatePath(currentRoot, 40), 15000);
				} catch {
					// just ignores any error, no need to stop the complete search
				}

				if (tmpStrings != null && tmpStrings.Length > 0) {
					foreach (string strFile in tmpStrings) {
						string ext = Path.GetExtension(strFile).ToLower();
						// Only these extensions are returned. Files with other extensions that
						// match the pattern are dropped.
						if (ext == ".mp3" || ext == ".wav" || ext == ".flac" || ext == ".aiff" || ext == ".aif") {
							yield return strFile;
							continue;
						}
						if (ext == ".rex" || ext == ".rx2" || ext == ".rcy") {
							yield return strFile;
							continue;
						}
					}
				}

				// retrieve all the subdirectories and put on the queue
				tmpStrings = null;
				try {
					tmpStrings = Directory.GetDirectories(currentRoot);
				} catch {
					// just ignore any error, no need to stop the complete search
				}

				if (tmpStrings != null && tmpStrings.Length > 0) {
					foreach (string strSubDir in tmpStrings) { pendingItems.Enqueue(strSubDir); }
				}
			}
			Workspace.ShowInfoBarMessage("Search completed", 5000);
		}

		#endregion

		#endregion

		#region Folder explorer

		#region Treeview

		private delegate void AddSubFolderDelegate(Folder parentFolder, string strPath, TreeView targetView);
		private delegate void FolderLoaderDelegate(Folder folder, GetSubFoldersDelegate actGetItems, AddSubFolderDelegate actAddSubItem, TreeView targetView);
		private delegate IEnumerable<string> GetSubFoldersDelegate(string strParent);

		/// <summary> Will be called anytime the list of drives must be refreshed (i.e. on start).
		/// </summary>
		/// <param name="parentFolder"></param> <param name="targetTreeView"></param>
		public void RunSystemDrivesRetrieval(Folder parentFolder, TreeView targetTreeView) {
			// Only a folder that is not loaded yet gets loaded; a null folder is skipped.
			if (!IsFolderNotLoaded(parentFolder)) { return; }
			StartItemLoading(parentFolder, new GetSubFoldersDelegate(GetSystemDrives), new AddSubFolderDelegate(AddDriveItem), targetTreeView);
		}


		/// <summary> Will be called anytime the list of pinned folder must be refreshed (i.e. on start).
		/// </summary>
		/// <param name="parentFolder"></param> <param name="targetView"></param>
		public void RunPinnedFoldersRetrieval(Folder parentFolder, TreeView targetView) {
			if (!IsFolderNotLoaded(parentFolder)) { return; }
			StartItemLoading(parentFolder, new GetSubFoldersDelegate(GetPinnedFolders), new AddSubFolderDelegate(AddFolderItem), targetView);
		}

		/// <summary>  Will be called anytime the tree view need to be refreshed (i.e. when the playing folder changes).
		/// </summary>
		/// <param name="path"></param> <param name="mainTree"></param>
		public void ResyncFolderTreeView(string path, TreeView mainTree) {
			syncPath = path;
		}

		/// <param name="folder"></param>
		public void CancelLoad(Folder folder) {
			if (folder == null) return;

			folder.IsCancelled = true;
			// Specifies that the subnodes of the current TreeViewItem folder are in the process of loading.
			lock (foldersInOpeningState) {
				if (foldersInOpeningState.ContainsKey(folder)) {
					// Keeping track of the loading process for every folder.
					// In this case, it's already loading, so we cancel it.
					foldersInOpeningState[folder] = true;
				}
			}
		}

		public void RestoreSettings() {
			if (Directory.Exists(Settings.LastFolderSelected)) { CurrentFolderPath = Settings.LastFolderSelected; }
			if (File.Exists(Settings.LastFileSelected)) { CurrentFilePath = Settings.LastFileSelected; }

			EventHandler handler = SettingsRestored;
			if (handler != null) { handler(this, EventArgs.Empty); }
		}

		/// <summary> Handles unexpected changes in a watched directory.
		/// </summary>
		/// <param name="sender"></param> <param name="e"></param>
		private void watcher_Changed(object sender, FileSystemEventArgs e) {
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
				if (Settings.EnableLiveSync) {
					Folder folder = CurrentFolder;
				}
			}));
		}

		private void OnFolder_Expanded(object sender, RoutedEventArgs e) {
			TreeViewItem tvi = e.OriginalSource as TreeViewItem;
			Folder folder = tvi.Header as Folder;
			if (IsFolderNotLoaded(folder)) {
				e.Handled = true;
				try {
					StartItemLoading(folder, new GetSubFoldersDelegate(GetFolders), new AddSubFolderDelegate(AddFolderItem), FindTreeView(tvi));
				} catch {
					Workspace.ShowStatusMessage("Error opening the folder.");
				}
			}
		}

		private bool IsFolderNotLoaded(Folder folder) {
			return folder != null && !folder.IsLoaded;
		}

		private void StartItemLoading(Folder folder, GetSubFoldersDelegate actGetItems, AddSubFolderDelegate actAddSubItem, TreeView targetView) {

			//Specifies that the subnodes of the current TreeViewItem folder is in the process of loading.
			//Keeping track of the loading process for every folder.	
			SetCancelStateForFolder(folder, false);

			TreeViewItem itemFolder = FindTreeViewItem(targetView, folder);
			itemFolder.Items.Clear();

			folder.IsCancelled = false;
			folder.IsLoading = true;
			FolderLoaderDelegate act = new FolderLoaderDelegate(LoadSubFolders);
			act.BeginInvoke(folder, actGetItems, actAddSubItem, targetView, ProcessAsyncCallback, act);
		}

		/// <summary> method that loads the folders and it's subfolders
		/// </summary>
		/// <param name="parentFolder"></param> <param name="actGetItems"></param>
		/// <param name="actAddSubItem"></param> <param name="targetView"></param>
		private void LoadSubFolders(Folder parentFolder, GetSubFoldersDelegate actGetItems, AddSubFolderDelegate actAddSubItem, TreeView targetView) {
			if (parentFolder == null) {
				Workspace.ShowInfoBarMessage("An error has occured on folder scan.", 15000);
				return;
			}
			try {
				// Enumeration and adding both run on the UI thread, because the tree items and the
				// Folder objects are bound to the UI.
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate {
					//Retrieves the subnodes of current subfolder
					IEnumerable<string> strFolders;
					try {
						strFolders = actGetItems(parentFolder.Path);
					} catch (Exception exc) {
						Workspace.ShowInfoBarMessage("Can not expand folder '" + parentFolder.Path + "'. " + exc.Message, 15000);
						return;
					}

					//Loads all the subfolders under the current folder
					foreach (string strFolder in strFolders) {
						if (string.IsNullOrEmpty(strFolder)) {
							Workspace.ShowInfoBarMessage("Can't enumerate '" + parentFolder.Path + "'", 5000);
						} else {
							//Checks if the loading process has been canceled
							if (GetCancelStateForFolder(parentFolder)) {
								ResetTreeItem(parentFolder, false);
								break;
							}

							//Enables the interface to process events and keeps it responsive
							this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, actAddSubItem, parentFolder, strFolder, targetView);

							// When a sync path lies under this subfolder, the parent is expanded
							// so the tree opens toward that path.
							if ((syncPath != null) && (syncPath.StartsWith(strFolder))) {
								TreeViewItem currentItem = FindTreeViewItem(targetView, parentFolder);
								if (currentItem != null) {
									currentItem.IsExpanded = true;
								}
							}
						}
					} //end foreach

					// Also set when the loop breaks on cancel, so ResetTreeItem's IsLoaded = false
					// is overwritten.
					parentFolder.IsLoaded = true;
				}));
			} catch {
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate {
					ResetTreeItem(parentFolder, true);
				}));
				throw;
			} finally {
				// Removed on the UI thread after the queued loading, so CancelLoad still reaches it.
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate {
					RemoveCancel(parentFolder);
					parentFolder.IsLoading = false;
				}));
			}
		}

		/// <summary>  </summary>
		/// <param name="folder"></param> <param name="bState"></param>
		private void SetCancelStateForFolder(Folder folder, bool bState) {
			lock (foldersInOpeningState) {
				foldersInOpeningState[folder] = bState;
			}
		}

		/// <summary>  </summary>
		/// <param name="folder"></param>
		/// <returns></returns>
		private bool GetCancelStateForFolder(Folder folder) {
			lock (foldersInOpeningState) {
				bool bCancel = false;
				foldersInOpeningState.TryGetValue(folder, out bCancel);

				return bCancel;
			}
		}

		/// <summary>  </summary>
		/// <param name="folder"></param>
		private void RemoveCancel(Folder folder) {
			lock (foldersInOpeningState) { foldersInOpeningState.Remove(folder); }
		}

		/// <summary> Removes the 'dummy' subitem.
		/// </summary>
		/// <param name="folder"></param> <param name="bClear"></param>
		private void ResetTreeItem(Folder folder, bool bClear) {
			folder.IsLoaded = false;
		}

		#region get methods

		/// <summary>  </summary>
		/// <param name="parentFolderPath"></param>
		/// <returns></returns>
		private IEnumerable<string> GetFolders(string parentFolderPath) { return Directory.GetDirectories(parentFolderPath); }

		/// <summary>  </summary>
		/// <param name="parentFolderPath"></param>
		/// <returns></returns>
		private IEnumerable<string> GetSystemDrives(string parentFolderPath) { return Directory.GetLogicalDrives(); }

		/// <summary>  </summary>
		/// <param name="parentFolderPath"></param>
		/// <returns></returns>
		private IEnumerable<string> GetPinnedFolders(string parentFolderPath) {
			foreach (Folder child in Engine.Metadata.GetPinnedFolders()) { yield return child.Path; }
		}

		#endregion

		#region add methods

		/// <summary>  </summary>
		/// <param name="parentFolder"></param><param name="path"></param><param name="targetView"></param>
		private void AddFolderItem(Folder parentFolder, string path, TreeView targetView) {
			IntAddItem(parentFolder, path, targetView);
		}

		/// <summary>  </summary>
		/// <param name="parentFolder"></param><param name="path"></param><param name="targetView"></param>
		private void AddDriveItem(Folder parentFolder, string path, TreeView targetView) {
			IntAddItem(parentFolder, path, targetView);
		}

		/// <summary>  </summary>
		/// <param name="parent"></param><param name="path"></param><param name="targetView"></param>
		private void IntAddItem(Folder parent, string path, TreeView targetView) {
			TreeViewItem parentTreeViewItem = FindTreeViewItem(targetView, parent);

			var child = new Folder(path);
			// The container for the child exists only after the generator finishes. So the expand
			// handler and the sync selection are attached in the StatusChanged callback, which
			// then removes itself, so they are attached once.
			EventHandler statusChanged = null;
			statusChanged = (sender, e) => {
				if (parentTreeViewItem.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated) {
					TreeViewItem _treeViewItem = this.FindTreeViewItem(targetView, child);
					child.ParentFolder = parent;
					if (_treeViewItem == null) { return; }
					parentTreeViewItem.ItemContainerGenerator.StatusChanged -= statusChanged;
					_treeViewItem.Expanded += new System.Windows.RoutedEventHandler(OnFolder_Expanded);

					if ((syncPath != null) && (syncPath.StartsWith(child.Path))) {
						_treeViewItem.IsExpanded = true;
					}

					// Selecting the exact sync path clears syncPath, so the tree stops
					// auto-expanding toward it.
					if (syncPath == path) {
						_treeViewItem.IsSelected = true;
						_treeViewItem.Focus();
						syncPath = string.Empty;
					}
				}
			};
			parentTreeViewItem.ItemContainerGenerator.StatusChanged += statusChanged;

			try {
				parentTreeViewItem.Items.Add(child);
			} catch {
				Workspace.ShowStatusMessage("Error on node parse!");
			}
			child.IsLoading = false;
		}

		#endregion

		#endregion

		#region Async routines

		/// <summary>  </summary>
		/// <param name="result"></param>
		private void ProcessAsyncCallback(IAsyncResult result) {
			this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate {
				ProcessEndInvoke(result);
			}));
		}

		/// <summary>  </summary>
		/// <param name="result"></param>
		private void ProcessEndInvoke(IAsyncResult result) {
			try {
				FolderLoaderDelegate asyncDelegate = (FolderLoaderDelegate)result.AsyncState;
				asyncDelegate.EndInvoke(result);
			} catch {
				throw;
			}
		}
		#endregion

		#endregion

		public static string[] AsioDrivers { get { return NAudio.Wave.AsioOut.GetDriverNames(); } }
		private static System.Threading.AutoResetEvent autoSearchEvent = new System.Threading.AutoResetEvent(false);
		private string syncPath;
		private Dispatcher dispatcher;
		#region IsBatchPlayerRunning property

		public event EventHandler PlayingAllValueChanged;

		public bool IsBatchPlayerRunning {
			get { return playingAll; }
			set {
				if (playingAll != value) {
					playingAll = value;
					EventHandler handler = PlayingAllValueChanged;
					if (handler != null) { handler(this, EventArgs.Empty); }
				}
			}
		}

		#endregion


		private string currentFilePath;
		private string currentFolderPath;

		public bool CanGoBack { get { return navigationHistory.Count > 1; } }

		public Stack<Folder> NavigationHistory { get { return navigationHistory; } }
		public string CurrentFolderPath {
			get { return currentFolderPath; } private set { currentFolderPath = value; }
		}
		public string CurrentFilePath {
			get { return currentFilePath; } private set { currentFilePath = value; }
		}

		public event EventHandler CurrentFolderChanged;

		public event EventHandler SettingsRestored;

		#region CurrentFile property

		public event EventHandler CurrentFileChanged;

		public MediaFile CurrentFile {
			get { return (MediaFile)GetValue(CurrentFileProperty); }
			set { SetValue(CurrentFileProperty, value); }
		}

		#endregion
		public static readonly DependencyProperty CurrentFileProperty = DependencyProperty.Register("CurrentFile", typeof(MediaFile), typeof(Context), null);

		#region CurrentFolder property
		public static readonly DependencyProperty CurrentFolderProperty = DependencyProperty.Register("CurrentFolder", typeof(Folder), typeof(Context), new UIPropertyMetadata(null));

		public Folder CurrentFolder {
			get { return (Folder)GetValue(CurrentFolderProperty); }
			set { SetValue(CurrentFolderProperty, value); }
		}

		#endregion

		public static readonly DependencyProperty CurrentFileViewProperty = DependencyProperty.Register("CurrentFileView", typeof(ObservableCollection<FileSystemItem>), typeof(Context), new UIPropertyMetadata(new ObservableCollection<FileSystemItem>()));
		public ObservableCollection<FileSystemItem> CurrentFileView { get { return (ObservableCollection<FileSystemItem>)GetValue(CurrentFileViewProperty); } }

		public Context() {
			navigationHistory = new Stack<Folder>();

			// Bind on current folder and file changes.
			dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

			DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(Context.CurrentFolderProperty, typeof(Context));

			descriptor.AddValueChanged(this, new EventHandler(CurrentFolderChangedCallback));

			descriptor = DependencyPropertyDescriptor.FromProperty(Context.CurrentFileProperty, typeof(Context));
			descriptor.AddValueChanged(this, CurrentFileChangedCallback);
		}

		private static void CurrentFolderChangedCallback(object sender, EventArgs e) {

			var context = sender as Context;

			// fire our own current folder changed event.
			EventHandler handler = context.CurrentFolderChanged;
			if (handler != null) {
				handler(context, EventArgs.Empty);
			}

			if (context.CurrentFolder != null) {
				// The last folder is saved on every change, so RestoreSettings can reopen it on
				// the next start.
				context.CurrentFolderPath = Settings.LastFolderSelected = context.CurrentFolder.Path;
				Settings.Save();
			}
			else {
				// A null folder ends the callback before the history code, which reads
				// CurrentFolder.Path.
				return;
			}



			// A folder reached by GoBack must not be pushed again, or going back would only bounce
			// between two folders.
			if (context.poppedFolderFromHistory != null && (context.poppedFolderFromHistory.Path == context.CurrentFolder.Path)) { return; }

			// Record navigation history
			if (context.NavigationHistory.Count > 0 && (context.NavigationHistory.Peek() != context.CurrentFolder)) {
				context.NavigationHistory.Push(context.CurrentFolder);
			} else if (context.NavigationHistory.Count == 0) {
				context.NavigationHistory.Push(context.CurrentFolder);
			}
		}

		private static void CurrentFileChangedCallback(object sender, EventArgs e) {
			var context = sender as Context;

			// Records where a batch play would start: the index of the selected file in the
			// current view, or -1 if it is not in the view.
			startingFileIndex = context.CurrentFileView.IndexOf(context.CurrentFile);
			if (context.CurrentFile != null) {
				context.currentFilePath = Settings.LastFileSelected = context.CurrentFile.Path;
			}

			try {
				Workspace.Player.Load(context.CurrentFile, true);
				if (Settings.PreviewOnFileSelection) {
					Workspace.Player.Play(true);
				}
			} catch (Exception exc) {
				Workspace.ShowInfoBarMessage("Can not load the file. " + exc.Message, 15000);
			}

			// file changed, fire any event.
			EventHandler handler = context.CurrentFileChanged;
			if (handler != null) { handler(context, EventArgs.Empty); }
		}

		public void CancelAnyFolderScan() {
			if (inScan) { cancelAnyFolderScan = true; }
		}

		/// <summary> Navigate backward if possible.
		/// </summary>
		public void GoBack() {
			// The folder on top of the history is the one shown, so the one under it is shown again.
			// Peek throws when no folder is left under it, so callers must check CanGoBack first.
			navigationHistory.Pop();
			poppedFolderFromHistory = navigationHistory.Peek();
			CurrentFolder = poppedFolderFromHistory;
			poppedFolderFromHistory = null;
		}

		/// <summary> Loads the files from the folder context.CurrentFolderPath into the CurrentFileView list
		/// </summary>
		/// <param name="folder"></param>
		public ObservableCollection<FileSystemItem> GetFolderItems(Folder folder) {
			if (folder == null) {
				return CurrentFileView;
			}

			if (!string.IsNullOrEmpty(folder.Path)) {
				RunFolderScan(folder, new GetFoldersInFolderDelegate(GetFoldersInFolder)
				, new GetFilesInFolderDelegate(GetFilesInFolder), new AddFileToViewDelegate(AddItemToCollection), CurrentFileView);
			}
			return CurrentFileView;
		}

		private bool playingAll;
		private static bool cancelAnyFolderScan = false;

		private Dictionary<Folder, bool> foldersInOpeningState = new Dictionary<Folder, bool>();
		private Dictionary<Folder, bool> foldersInScan = new Dictionary<Folder, bool>();

		private readonly Stack<Folder> navigationHistory;

		private Folder poppedFolderFromHistory = null;


		private static bool inScan;
		private static System.Threading.AutoResetEvent autoEvent = new System.Threading.AutoResetEvent(false);


		private delegate void RunFolderScanDelegate(Folder folderPath, GetFoldersInFolderDelegate getFoldersInFolderDelegate, GetFilesInFolderDelegate getFilesDelegate, AddFileToViewDelegate addFileToCollectionDelegate, ObservableCollection<FileSystemItem> list);

		private void RunFolderScan(Folder folder, GetFoldersInFolderDelegate getFoldersInFolderDelegate, GetFilesInFolderDelegate getFilesDelegate, AddFileToViewDelegate addFileToCollectionDelegate, ObservableCollection<FileSystemItem> list) {
			// A folder already being scanned is not queued a second time.
			if (GetFolderScanState(folder)) {
				return;
			}

			// Asks any running scan to stop. This scan then waits in RunFolderScanAsync until that
			// one has finished.
			CancelAnyFolderScan();

			SetFolderScanState(folder, true);
			RunFolderScanDelegate act = new RunFolderScanDelegate(RunFolderScanAsync);
			act.BeginInvoke(folder, getFoldersInFolderDelegate, getFilesDelegate, addFileToCollectionDelegate, list, ProcessFolderScanAsyncCallback, act);
		}

		/// <summary>  </summary>
		/// <param name="parent"></param><param name="getFoldersInFolderDelegate"></param><param name="getFilesDelegate"></param><param name="addItemToCollectionDelegate"></param><param name="list"></param>
		private void RunFolderScanAsync(Folder parent, GetFoldersInFolderDelegate getFoldersInFolderDelegate, GetFilesInFolderDelegate getFilesDelegate, AddFileToViewDelegate addItemToCollectionDelegate, ObservableCollection<FileSystemItem> list) {
			// Scans run one at a time. A new scan polls every 100 ms until the running one clears
			// inScan in its finally block, where autoEvent.Set also cuts the wait short.
			// The wait and the taking of the scan are one step under the lock, so two waiting scans
			// can not both start.
			lock (autoEvent) {
				while (inScan) // wait for any scan to finish
				{
					autoEvent.WaitOne(100);
				}
				inScan = true;
			}

			// clear the view on UI thread
			this.Dispatcher.Invoke(new Action(delegate {
				if (CurrentFileView.Count > 0)
				{
					CurrentFileView.Clear();
				}
			}));

			Workspace.ShowStatusMessage("Reading '" + SharedFunctions.TruncatePath(parent.Path, 20) + "'");

			// A root such as "C:\" has no parent directory, so it gets no "go to parent" entry.
			if (Path.GetDirectoryName(parent.Path) != null) {
				Folder goUpNode = null;
				this.Dispatcher.Invoke(new Action(delegate {
					goUpNode = new Folder(Path.GetDirectoryName(parent.Path));
					goUpNode.Name = "..\\ Go to parent folder";
					goUpNode.ShowIcon = false;
				}));
				dispatcher.BeginInvoke(DispatcherPriority.Normal, addItemToCollectionDelegate, list, new object[] { goUpNode });
			}

			try {
				// scan all folders
				foreach (string item in getFoldersInFolderDelegate(parent.Path)) {
					// break if canceled
					if (cancelAnyFolderScan) { break; }

					// create entry and add to list
					Folder node = null;
					// Folder and MediaFile objects are built on the UI thread because they are
					// bound to the view. Only ScanFile's file reading runs on the worker thread.
					this.Dispatcher.Invoke(new Action(delegate { node = new Folder(item); }), DispatcherPriority.Render);
					dispatcher.BeginInvoke(DispatcherPriority.Normal, addItemToCollectionDelegate, list, new object[] { node });

				}

				// scan all media files
				int count = 0;
				foreach (string media in getFilesDelegate(parent.Path)) {
					// break if canceled
					if (cancelAnyFolderScan) { break; }

					// create entry and add to list
					MediaFile node = null;
					this.Dispatcher.Invoke(new Action(delegate { node = new MediaFile(parent.Path, Path.GetFileName(media)); }));
					ScanFile(ref node);
					// Counted here: the list also holds the folders, and items added with
					// BeginInvoke may still be queued.
					dispatcher.BeginInvoke(DispatcherPriority.Normal, addItemToCollectionDelegate, list, new object[] { node });
					count++;
				}

				if (count == 0) {
					Workspace.ShowStatusMessage("No audio found");
				} else if (count == 1) {
					Workspace.ShowStatusMessage("Found one file");
				} else {
					Workspace.ShowStatusMessage("Found " + count + " files");
				}
			} catch (DirectoryNotFoundException) {
				// ignore if a folder is not found
			} catch (Exception exc) {
				dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate {
					ResetFolderScanState(parent, true);
				}));
				Workspace.ShowInfoBarMessage("Can not open folder '" + parent.Path + "'. " + exc.Message, 5000);
			} finally {
				RemoveFolderScanState(parent);
				// Clearing the cancel flag here lets a scan that was waiting start without
				// stopping at once.
				cancelAnyFolderScan = false;
				inScan = false;
				autoEvent.Set();
			}
		}

		private delegate void AddFileToViewDelegate(ObservableCollection<FileSystemItem> list, FileSystemItem file);
		private delegate IEnumerable<string> GetFoldersInFolderDelegate(string folder);
		private delegate IEnumerable<string> GetFilesInFolderDelegate(string folder);

		private IEnumerable<string> GetFoldersInFolder(string path) { return Directory.GetDirectories(path); }

		/// <summary>
		/// Collects files one extension at a time, so the listing is grouped by type in this order
		/// rather than sorted by name.
		/// </summary>
		private IEnumerable<string> GetFilesInFolder(string path) {
			foreach (string file in Directory.GetFiles(path, "*.wav")) {
				yield return file;
			}
			foreach (string file in Directory.GetFiles(path, "*.mp3")) {
				yield return file;
			}
			foreach (string file in Directory.GetFiles(path, "*.aif")) {
				// On Windows "*.aif" also matches the .aiff files, which the next pattern lists.
				if (Path.GetExtension(file).ToLower() == ".aif")
					yield return file;
			}
			foreach (string file in Directory.GetFiles(path, "*.aiff")) {
				yield return file;
			}
			foreach (string file in Directory.GetFiles(path, "*.flac")) {
				yield return file;
			}
			foreach (string file in Directory.GetFiles(path, "*.rex")) {
				yield return file;
			}
			foreach (string file in Directory.GetFiles(path, "*.rx2")) {
				yield return file;
			}
			foreach (string file in Directory.GetFiles(path, "*.rx1")) {
				yield return file;
			}
			foreach (string file in Directory.GetFiles(path, "*.rcy")) {
				yield return file;
			}
		}

		/// <summary> Somewhat misleading name
		/// </summary>
		/// <param name="list"></param> <param name="file"></param>
		private void AddItemToCollection(ObservableCollection<FileSystemItem> list, FileSystemItem file) {
			list.Add(file);
		}

		private void SetFolderScanState(Folder folder, bool state) {
			lock (foldersInScan) { foldersInScan[folder] = state; }
		}

		private bool GetFolderScanState(Folder folder) {
			bool state = false;
			lock (foldersInScan) { foldersInScan.TryGetValue(folder, out state); }
			return state;
		}

		private void RemoveFolderScanState(Folder folder) {
			lock (foldersInScan) { foldersInScan.Remove(folder); }
		}

		/// <param name="folder"></param>
		/// <param name="clear"></param>
		private void ResetFolderScanState(Folder folder, bool clear) {
		}

		/// <summary> Handles calling the GetFolderItems delegate asyncronously.
		/// </summary>
		/// <param name="result"></param>
		private void ProcessFolderScanAsyncCallback(IAsyncResult result) {
			dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate {
				ProcessFolderScanEndInvoke(result);
			}));
		}

		/// <summary> Handles calling the GetFolderItems delegate asyncronously.
		/// </summary>
		/// <param name="result"></param>
		private void ProcessFolderScanEndInvoke(IAsyncResult result) {
			try {
				RunFolderScanDelegate processDelegate = (RunFolderScanDelegate)result.AsyncState;
				//The corresponding EndInvoke method receives both the return value of the delegate 
				//and the values of any out or ref (ByRef and Byte[] in Visual Basic) parameters.
				processDelegate.EndInvoke(result);
			} catch {
				throw;
			}
		}
		private void ProcessSearchAsyncCallback(IAsyncResult result) {
			dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate {
				ProcessSearchEndInvoke(result);
			}));
		}

		/// <summary> Handles calling the search delegate asyncronously.
		/// </summary>
		/// <param name="result"></param>
		private void ProcessSearchEndInvoke(IAsyncResult result) {
			try {
				RunSearchDelegate processDelegate = (RunSearchDelegate)result.AsyncState;
				//The corresponding EndInvoke method receives both the return value of the delegate 
				//and the values of any out or ref (ByRef and Byte[] in Visual Basic) parameters.
				processDelegate.EndInvoke(result);
				EventHandler handler = SearchCompleted;
				if (handler != null) { handler(this, EventArgs.Empty); }
				Workspace.ShowStatusMessage("Search completed");
			} catch (Exception) {
				throw;
			}
		}

		#region IDisposable Members

		public void Dispose() {
		}

		#endregion

		/// <summary>
		/// Fills format, size, dates, tempo, cues and tags from the file. Any failure, such as an
		/// unsupported extension leaving reader null, marks the format and type "Unknown". The
		/// reader is always disposed.
		/// </summary>
		private void ScanFile(ref MediaFile media) {
			WaveStream reader = null;
			try {
				string file = media.FileName;
				StringBuilder stringBuilder = new StringBuilder();
				string ext = Path.GetExtension(file).ToLower();

				if (ext == ".mp3") {
					reader = new Mp3FileReader(file);
				} else if (ext == ".wav") {
					reader = new CueWaveFileReader(file);
				} else if (ext == ".aif" || ext == ".aiff") {
					reader = new AiffFileReader(file);
				} else if (ext == ".flac") {
					reader = new FLACFileReader(file);
				} else if (ext == ".rex" || ext == ".rx2" || ext == ".rx1" || ext == ".rcy") {
					reader = new Decoders.REXFileReader(file);
				}
				WaveFormat wf = reader.WaveFormat;
				stringBuilder.AppendFormat("{0} {1}Hz \r\n{2} channels\r\n{3} bits per sample\r\n", wf.Encoding, wf.SampleRate, wf.Channels, wf.BitsPerSample);
				stringBuilder.AppendFormat("\r\nExtra Size: {0} Block Align: {1}\r\nAverage Bytes Per Second: {2}\r\n", wf.ExtraSize, wf.BlockAlign, wf.AverageBytesPerSecond);
				stringBuilder.AppendFormat("WaveFormat: {0}\r\n", wf);
				stringBuilder.AppendFormat("Length: {0}\r\nbytes: {1}\r\n\r\n", reader.TotalTime, reader.Length);

				FileInfo fileInfo = new FileInfo(media.FileName);
				media.Size = fileInfo.Length;
				media.Created = fileInfo.CreationTime;
				media.Modified = fileInfo.LastWriteTime;
				stringBuilder.AppendFormat("File size: {0} Created: {1:s}\r\nModified: {2:s}\r\n", media.SizeAsString, media.Created, media.Modified);

				// Cues, tags, tempo and extra chunks are read only when deep scan is on, and only
				// for WAV and REX readers.
				if (reader is CueWaveFileReader && Settings.DeepScanEnabled) {
					CueWaveFileReader r = reader as CueWaveFileReader;
					if (r.Cues != null) {
						for (int i = 0; i < r.Cues.Count; i++) {
							media.Cues.AddCuePoint(r.Cues[i].Position, r.Cues[i].Label);
						}
					}

					if (r.Tags != null) {
						foreach (KeyValuePair<string, string> tag in r.Tags) {
							media.Tags.Add(tag.Key, tag.Value);
						}
					}

					if (r.HasAcidMetadata) {
						media.Tempo = Convert.ToInt32(r.AcidMetadata["Tempo"]);
						media.HasAcidMetadata = true;
					}

					// If a file carries both ACID and MUMA metadata, the MUMA tempo wins because
					// it is read second.
					if (r.HasMumaMetadata) {
						media.Tempo = Convert.ToInt32(r.MumaMetadata["Tempo"]);
						media.HasMumaMetadata = true;
					}

					foreach (RiffChunk chunk in r.ExtraChunks) {
						stringBuilder.AppendFormat("Chunk: {0}, length {1}\r\n", chunk.IdentifierAsString, chunk.Length);
						byte[] data = r.GetChunkData(chunk);
						DescribeChunk(chunk, stringBuilder, data);
					}
				} else if (reader is Decoders.REXFileReader && Settings.DeepScanEnabled) {
					Decoders.REXFileReader r = reader as Decoders.REXFileReader;
					// The REX tempo is stored scaled by 1000, so 120000 gives 120. Integer
					// division drops the fraction.
					media.Tempo = r.RexInfo.fOriginalTempo / 1000;

					media.Tags.Add("Mail", new string(r.RexCreatorInfo.fEmail));
					media.Tags.Add("Copyright", new string(r.RexCreatorInfo.fCopyright));
					media.Tags.Add("Notes", new string(r.RexCreatorInfo.fFreeText));
					media.Tags.Add("Name", new string(r.RexCreatorInfo.fName));
					media.Tags.Add("Website", new string(r.RexCreatorInfo.fURL));
					for (int i = 0; i < r.Cues.Count; i++) {
						media.Cues.AddCuePoint(r.Cues[i].Position, r.Cues[i].Label);
					}
				}

				// rest
				media.ChunkData = stringBuilder.ToString();

				media.BitsPerSample = wf.BitsPerSample;
				media.BitsPerSecond = wf.AverageBytesPerSecond;
				media.SamplesPerSecond = wf.SampleRate;
				media.Channels = wf.Channels;
				media.Length = reader.TotalTime;

				// determine type
				String type = "UNK";
				if (ext == ".mp3") { type = "MP3"; }
				else if (ext == ".wav") { type = "WAVE"; }
				else if (ext == ".aif" || ext == ".aiff") { type = "AIFF"; }
				else if (ext == ".flac") { type = "FLAC"; }
				else if (ext == ".rex" || ext == ".rx2" || ext == ".rx1" || ext == ".rcy") { type = "REX"; }
				media.Format = type;
			} catch (Exception) {
				media.Format = unknown;
				media.Type = unknown;
			} finally {
				if (reader != null) { reader.Dispose(); }
			}
		}

		private static void DescribeChunk(RiffChunk chunk, StringBuilder stringBuilder, byte[] data) {
			switch (chunk.IdentifierAsString) {
				case "strc":
					try { DescribeStrc(stringBuilder, data); } catch {
						stringBuilder.AppendLine();
						stringBuilder.AppendLine("Can not decode STRC riff chunk.");
					}
					break;
				// Unrecognized chunks are written as a hex dump, 8 bytes per line, each line
				// followed by the same bytes as text. Bytes outside 0x01-0x7F and control
				// whitespace are shown as '.'. A final partial group of fewer than 8 bytes gets no
				// text column.
				default:
					int d = 0;
					stringBuilder.Append("\r\n");
					foreach (byte b in data) {
						stringBuilder.AppendFormat("{0:X2} ", b);
						if (++d % 8 == 0) {
							try {
								string f = Encoding.UTF8.GetString(data, d - 8, 8);
								f = Regex.Replace(f, @"[^\x01-\x7F]", ".");
								f = f.Replace("\t", ".");
								f=f.Replace("\b", ".");
								f = f.Replace("\n", ".");
								f = f.Replace("\r", ".");
								f=f.Replace("\f", ".");
								f = f.Replace("\v", ".");
								stringBuilder.Append(f);
							} catch {
							}
							stringBuilder.Append("\r\n");
						}
					}
					stringBuilder.Append("\r\n");
					stringBuilder.Append("\r\n");
					break;
			}
		}

		/// <summary>  </summary>
		/// <param name="stringBuilder"></param><param name="data"></param>
		private static void DescribeStrc(StringBuilder stringBuilder, byte[] data) {
			// The strc header is read as seven 32-bit ints, and the second one gives the slice
			// count. Each slice record after the 28-byte header is 32 bytes.
			int r1 = BitConverter.ToInt32(data, 0);
			int slicecount = BitConverter.ToInt32(data, 4);
			int r3 = BitConverter.ToInt32(data, 8);
			int r4 = BitConverter.ToInt32(data, 12);
			int r5 = BitConverter.ToInt32(data, 16);
			int r6 = BitConverter.ToInt32(data, 20);
			int r7 = BitConverter.ToInt32(data, 24);
			stringBuilder.AppendFormat("{0} slices. unknown: {1},{2},{3},{4},{5},{6}\r\n", slicecount, r1, r3, r4, r5, r6, r7);
			int offset = 28;
			try {
				for (int slice = 0; slice < slicecount; slice++) {
					int r100 = BitConverter.ToInt32(data, offset);
					int r200 = BitConverter.ToInt32(data, offset + 4);
					long s1 = BitConverter.ToInt64(data, offset + 8);
					long s2 = BitConverter.ToInt64(data, offset + 16);
					int s3 = BitConverter.ToInt32(data, offset + 24);
					int s4 = BitConverter.ToInt32(data, offset + 28);
					offset += 32;
					// Only the two 64-bit fields, s1 and s2, are printed as "Pos". The exception
					// handler ends output at the first record that would read past the data.
					stringBuilder.AppendFormat("Pos: {2},{3} unknown: {0},{4}\r\n", r100, r200, s1, s2, s3, s4);
				}
			} catch (Exception) {
			}
		}

		public int StartingFileIndex {
			get { return startingFileIndex; }
			set { startingFileIndex = value; }
		}

		public int CurrentFileIndex {
			get { return currentFileIndex; }
			set { currentFileIndex = value; }
		}


		// Public event declaration
		public event EventHandler BatchPlayerStopped;

		// Public event declaration
		public event EventHandler BatchPlayerStarted;

		public void StartBatchPlayOnCurrentView() {
			// Only one batch thread exists because the field is static. A running one is aborted;
			// its cleanup runs on the UI thread, so the new thread, not the UI, waits for it (at most
			// 5 seconds) before it plays.
			Thread previousThread = batchPlayerThread;
			if (previousThread != null && previousThread.IsAlive) { previousThread.Abort(); }

			EventHandler handler = BatchPlayerStarted;
			if (handler != null) { handler(this, EventArgs.Empty); }

			batchPlayerThread = new Thread(delegate () {
				if (previousThread != null) { previousThread.Join(5000); }
				PlayAllThread();
			});
			// The list is captured when the batch starts, so MoveNext and MovePrevinous work
			// against this snapshot reference, not a later view.
			batchPlayerFileList = CurrentFileView;
			batchPlayerThread.Start();
		}

		private static Thread batchPlayerThread;
		private bool batchPlayerCanMove = false;
		private static ObservableCollection<FileSystemItem> batchPlayerFileList;

		private void PlayAllThread() {
			IsBatchPlayerRunning = true;

			bool lastLoopFlag = Workspace.Player.Loop;
			// Looping is switched off for the batch, otherwise a file would never stop and the
			// loop would never advance. The old value is restored in the finally block.
			Workspace.Player.Loop = false;
			Workspace.Player.PlaybackStopped += Player_PlaybackStopped;
			try {
				currentFileIndex = startingFileIndex;
				while (currentFileIndex < batchPlayerFileList.Count) {
					FileSystemItem item = batchPlayerFileList[currentFileIndex];
					if (item is MediaFile) {
						bool playing = false;
						this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
							CurrentFile = item as MediaFile;
							Workspace.Player.Play(true);
							playing = Workspace.Player.IsPlaying;
						}));
						// Reset only after Play has been called on the UI thread, so the wait
						// below is for the stop of this file; a file that could not be loaded does
						// not play, and the batch goes on to the next one.
						batchPlayerCanMove = !playing;
						// Waits in 50 ms steps until Player_PlaybackStopped sets the flag.
						// Clearing IsBatchPlayerRunning ends the wait and the whole batch.
						while (!batchPlayerCanMove) {
							Thread.Sleep(50);
							if (!IsBatchPlayerRunning) {
								currentFileIndex = 0;
								return;
							}
						}
					}
					currentFileIndex++;
				}
			} catch (Exception) {
			} finally {
				// Cleanup runs on the UI thread because it touches the player and raises
				// PlayingAllValueChanged, which UI handlers may consume.
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate {
					currentFileIndex = 0;
					IsBatchPlayerRunning = false;
					Workspace.Player.Loop = lastLoopFlag;
					Workspace.Player.PlaybackStopped -= Player_PlaybackStopped;
				}));
			}
		}

		void Player_PlaybackStopped(object sender, EventArgs e) {
			batchPlayerCanMove = true;
		}

		/// <summary> By all means call it whenever we need to cancel the current play all operation. 
		/// e.g. if a single file playback has been initiated
		/// </summary>
		public void SignalUserInteraction() {
			StopBatchPlayer();
		}

		/// <summary>  </summary>
		public void StopBatchPlayer() {
			IsBatchPlayerRunning = false;
			EventHandler handler = BatchPlayerStopped;
			if (handler != null) { handler(this, EventArgs.Empty); }
		}

		public void MoveNext() {
			// The batch loop moves one on when playback stops, so the index stays; on the last
			// item it goes to -1, and the loop's increment wraps to index 0.
			if ((CurrentFileIndex + 1) == batchPlayerFileList.Count) {
				CurrentFileIndex = -1;
			}
			// Stopping playback raises PlaybackStopped, which releases the batch loop so it
			// advances to the index set here.
			Workspace.Player.Stop(true);
		}

		public void MovePrevinous() {
			// From index 0 this goes to the one before the last item, and the loop's increment
			// then plays the last one.
			if ((CurrentFileIndex - 1) < 0) {
				CurrentFileIndex = batchPlayerFileList.Count - 2;
			} else {
				// Subtracts two because the batch loop increments the index after playback stops,
				// so the net move is one file back. Example: from index 3, this sets 1, the loop
				// adds 1, and index 2 plays next.
				CurrentFileIndex -= 2;
			}
			Workspace.Player.Stop(true);
		}

		#region findTreeViewItem
		/// <summary>
		/// Searches the generated containers depth first. Items whose containers are not generated
		/// yet, such as collapsed or virtualized items, are not found.
		/// </summary>
		public TreeViewItem FindTreeViewItem(ItemsControl parent, object child) {
			if (parent == null || child == null) {
				return null;
			}

			TreeViewItem currentItem;

			currentItem = parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
			if (currentItem != null) {
				return currentItem;
			}

			if (parent.Items.Count > 0) {
				foreach (object item in parent.Items) {
					var childContainer = parent.ItemContainerGenerator.ContainerFromItem(item) as ItemsControl;
					TreeViewItem result = FindTreeViewItem(childContainer, child);
					if (result != null) {
						return result;
					}
				}
			}

			return null;
		}
		public TreeView FindTreeView(DependencyObject control) {
			if (control != null) {
				// Walks up the visual tree from the item to the nearest TreeView ancestor, and
				// returns null if there is none.
				for (DependencyObject current = VisualTreeHelper.GetParent(control); current != null; current = VisualTreeHelper.GetParent(current)) {
					TreeView treeView = current as TreeView;
					if (treeView != null) {
						return treeView;
					}
				}
			}

			return null;
		}
		#endregion

		#region Player Properties
		private static int startingFileIndex;
		private static int currentFileIndex;
		#endregion

	}

}
