/*
 * Holds a folder's display and loading flags and a link to its parent folder, each stored through
 * the base class's SetValue.
 */
namespace Ixnerix.Breezer
{
    /// <summary>
    /// A folder of the tree or the file list, with the state of the loading of its subfolders.
    /// </summary>
    public class Folder : FileSystemItem
    {
        /// <summary>
        /// The icon shows unless it is turned off; the loading flags start false and ParentFolder
        /// starts null.
        /// </summary>
        private bool showIcon = true;
        private bool isLoaded;
        private bool isLoading;
        private bool isCancelled;
        private Folder parentFolder;

        public Folder(string path)
            : base(path)
        {
        }

        public bool ShowIcon
        {
            get { return showIcon; }
            set { SetValue(ref showIcon, value); }
        }

        public bool IsLoaded
        {
            get { return isLoaded; }
            set { SetValue(ref isLoaded, value); }
        }

        /// <summary>
        /// IsLoading, IsLoaded and IsCancelled are separate flags, and nothing here keeps them
        /// exclusive of one another.
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
            set { SetValue(ref isLoading, value); }
        }

        public bool IsCancelled
        {
            get { return isCancelled; }
            set { SetValue(ref isCancelled, value); }
        }

        public Folder ParentFolder
        {
            get { return parentFolder; }
            set { SetValue(ref parentFolder, value); }
        }
    }
}
