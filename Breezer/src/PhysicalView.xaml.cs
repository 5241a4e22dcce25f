using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// The folder tree and the list of the current folder (or of the search): choosing a folder
    /// lists it, choosing a file makes it the current file.
    /// </summary>
    public partial class PhysicalView : UserControl
    {
        public PhysicalView()
        {
            InitializeComponent();
            Loaded += PhysicalView_Loaded;
        }

        /// <summary>
        /// Listens to Context, then has it restore the last folder.
        /// </summary>
        private void PhysicalView_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= PhysicalView_Loaded;
            if (DesignerDetector.IsDesignMode)
                return;

            fileList.ItemsSource = Engine.Context.CurrentFileView;
            Engine.Context.CurrentFolderChanged += Context_CurrentFolderChanged;
            Engine.Context.CurrentFileChanged += Context_CurrentFileChanged;
            Engine.Context.SettingsRestored += Context_SettingsRestored;
            Window.GetWindow(this).CommandBindings.Add(new CommandBinding(CommandLibrary.RefreshView, RefreshView_Executed));

            Engine.Context.RestoreSettings();
        }

        private void Context_SettingsRestored(object sender, EventArgs e)
        {
            string path = Engine.Context.CurrentFolderPath;
            if (string.IsNullOrEmpty(path))
                return;

            Engine.Context.ResyncFolderTreeView(path, tree);
            Engine.Context.CurrentFolder = new Folder(path);
        }

        /// <summary>
        /// A folder chosen in the tree, the list, by Go back or on start is listed.
        /// </summary>
        private void Context_CurrentFolderChanged(object sender, EventArgs e)
        {
            Engine.Context.GetFolderItems(Engine.Context.CurrentFolder);
        }

        private void Context_CurrentFileChanged(object sender, EventArgs e)
        {
            fileList.SelectedItem = Engine.Context.CurrentFile;
            if (fileList.SelectedItem != null)
                fileList.ScrollIntoView(fileList.SelectedItem);
        }

        private void RefreshView_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Engine.Context.GetFolderItems(Engine.Context.CurrentFolder);
        }

        /// <summary>
        /// The roots of the tree are no folders on disk and are not listed.
        /// </summary>
        private void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Folder folder = e.NewValue as Folder;
            if (folder != null && Directory.Exists(folder.Path))
                Engine.Context.CurrentFolder = folder;
        }

        private void fileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MediaFile file = fileList.SelectedItem as MediaFile;
            if (file != null && file != Engine.Context.CurrentFile)
                Engine.Context.CurrentFile = file;
        }

        private void fileList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Folder folder = fileList.SelectedItem as Folder;
            if (folder != null)
                Engine.Context.CurrentFolder = folder;
        }
    }
}
