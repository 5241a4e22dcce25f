using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// The side of the window a grip stands on.
    /// </summary>
    public enum Side
    {
        Left,
        Right
    }

    /// <summary>
    /// A thin strip at a side of the Workspace: a double click asks to dock the window to that side
    /// (or to undock it), and while docked it resizes the window.
    /// </summary>
    public class DockingGrip : Border
    {
        #region Private field/s

        private static readonly Brush normalBrush = new SolidColorBrush(Color.FromArgb(0x20, 0x80, 0x80, 0x80));
        private static readonly Brush highlightBrush = new SolidColorBrush(Color.FromArgb(0x80, 0x33, 0x99, 0xFF));

        #endregion

        public static readonly DependencyProperty SideProperty =
            DependencyProperty.Register("Side", typeof(Side), typeof(DockingGrip), new UIPropertyMetadata(Side.Left));

        public static readonly DependencyProperty HighlightProperty =
            DependencyProperty.Register("Highlight", typeof(bool), typeof(DockingGrip), new UIPropertyMetadata(false, new PropertyChangedCallback(HighlightChangedCallback)));

        /// <summary>
        /// Raised on a double click of the grip.
        /// </summary>
        public event EventHandler DockRequested;

        public DockingGrip()
        {
            Width = 6;
            Background = normalBrush;
        }

        public Side Side
        {
            get { return (Side)GetValue(SideProperty); }
            set { SetValue(SideProperty, value); }
        }

        /// <summary>Shown while the window is docked.</summary>
        public bool Highlight
        {
            get { return (bool)GetValue(HighlightProperty); }
            set { SetValue(HighlightProperty, value); }
        }

        private static void HighlightChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DockingGrip grip = (DockingGrip)sender;
            grip.Background = grip.Highlight ? highlightBrush : normalBrush;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.ClickCount == 2)
            {
                EventHandler handler = DockRequested;
                if (handler != null) { handler(this, EventArgs.Empty); }
            }
        }
    }
}
