using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// An entry of the folder tree or the file list. Its values are filled on worker threads, so
    /// every change is notified.
    /// </summary>
    public abstract class FileSystemItem : INotifyPropertyChanged
    {
        private string path;
        private string name;

        public event PropertyChangedEventHandler PropertyChanged;

        protected FileSystemItem(string path)
        {
            this.path = path;
            // A drive root such as "C:\" has no file name, so the path itself is shown.
            string fileName = System.IO.Path.GetFileName(path);
            name = string.IsNullOrEmpty(fileName) ? path : fileName;
        }

        public string Path
        {
            get { return path; }
        }

        public string Name
        {
            get { return name; }
            set { SetValue(ref name, value); }
        }

        public override string ToString()
        {
            return Name;
        }

        protected void SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            field = value;
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }
    }
}
