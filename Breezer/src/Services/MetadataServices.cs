using System.Collections.Generic;
using System.Collections.Specialized;

namespace Ixnerix.Breezer.Services
{
    /// <summary>
    /// The folders the user pinned, kept in Settings.PinnedFolders.
    /// </summary>
    public class MetadataServices : ServiceBase
    {
        public IEnumerable<Folder> GetPinnedFolders()
        {
            if (Settings.PinnedFolders == null)
                yield break;

            foreach (string path in Settings.PinnedFolders)
                yield return new Folder(path);
        }

        /// <summary>
        /// Adds the path once and saves the settings.
        /// </summary>
        public void PinFolder(string path)
        {
            if (Settings.PinnedFolders == null)
                Settings.PinnedFolders = new StringCollection();

            if (!Settings.PinnedFolders.Contains(path))
            {
                Settings.PinnedFolders.Add(path);
                Settings.Save();
            }
        }
    }
}
