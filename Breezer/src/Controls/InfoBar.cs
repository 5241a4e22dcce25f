using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// A line of news above the file list; it shows itself whenever a message comes, and the
    /// Workspace hides it again.
    /// </summary>
    public class InfoBar : Border
    {
        private readonly TextBlock text = new TextBlock() { Margin = new Thickness(6, 2, 6, 2), TextTrimming = TextTrimming.CharacterEllipsis };

        public InfoBar()
        {
            Background = Brushes.LightYellow;
            Visibility = Visibility.Collapsed;
            Child = text;
        }

        /// <summary>
        /// Setting it shows the bar, even when the text is the one shown before.
        /// </summary>
        public string Message
        {
            get { return text.Text; }
            set
            {
                text.Text = value;
                Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    }
}
