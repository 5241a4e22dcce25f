using System.Collections.ObjectModel;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// A marker of a media file: its position in sample frames and its label.
    /// </summary>
    public class CuePoint
    {
        public CuePoint(int position, string label)
        {
            Position = position;
            Label = label;
        }

        public int Position { get; private set; }
        public string Label { get; private set; }
    }

    public class CuePointCollection : ObservableCollection<CuePoint>
    {
        public void AddCuePoint(int position, string label)
        {
            Add(new CuePoint(position, label));
        }
    }
}
