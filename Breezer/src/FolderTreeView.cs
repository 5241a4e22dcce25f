using System.Windows;
using System.Windows.Controls;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// The folder tree: the pinned folders and the drives, whose subfolders Context loads when they
    /// are expanded.
    /// </summary>
    public class FolderTreeView : TreeView
    {
        private readonly Folder pinnedFolders = new Folder("Pinned folders");
        private readonly Folder systemDrives = new Folder("Computer");

        public FolderTreeView()
        {
            Items.Add(pinnedFolders);
            Items.Add(systemDrives);
            Loaded += FolderTreeView_Loaded;
        }

        /// <summary>
        /// Reloads the pinned folders, after a folder was pinned.
        /// </summary>
        public void UpdatePinnedFolders()
        {
            pinnedFolders.IsLoaded = false;
            Engine.Context.RunPinnedFoldersRetrieval(pinnedFolders, this);
        }

        /// <summary>
        /// The roots' items exist by now, so Context finds them to fill.
        /// </summary>
        private void FolderTreeView_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= FolderTreeView_Loaded;
            if (DesignerDetector.IsDesignMode)
                return;

            Engine.Context.RunPinnedFoldersRetrieval(pinnedFolders, this);
            Engine.Context.RunSystemDrivesRetrieval(systemDrives, this);
            foreach (Folder root in Items)
                ((TreeViewItem)ItemContainerGenerator.ContainerFromItem(root)).IsExpanded = true;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new FolderTreeViewItem();
        }

        /// <summary>
        /// A folder's item holds a placeholder until it is expanded, so it shows that it can be;
        /// Context clears the items before it loads the subfolders.
        /// </summary>
        private class FolderTreeViewItem : TreeViewItem
        {
            protected override DependencyObject GetContainerForItemOverride()
            {
                return new FolderTreeViewItem();
            }

            protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
            {
                base.PrepareContainerForItemOverride(element, item);
                TreeViewItem container = (TreeViewItem)element;
                if (item is Folder && container.Items.Count == 0)
                    container.Items.Add("...");
            }
        }
    }
}
