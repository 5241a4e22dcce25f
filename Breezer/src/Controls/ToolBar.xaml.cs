using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixnerix.Breezer.Controls
{
    /// <summary>
    /// The search box, with its Search/Cancel button, and the menu of the Workspace commands that
    /// have no key.
    /// </summary>
    public partial class ToolBar : UserControl
    {
        private bool searching;

        public static readonly DependencyProperty SearchPatternProperty =
            DependencyProperty.Register("SearchPattern", typeof(string), typeof(ToolBar), new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(SearchPatternChangedCallback)));

        public ToolBar()
        {
            InitializeComponent();
            Loaded += ToolBar_Loaded;
        }

        public string SearchPattern
        {
            get { return (string)GetValue(SearchPatternProperty); }
            set { SetValue(SearchPatternProperty, value); }
        }

        public void SetFocusOnSearchBox()
        {
            searchBox.Focus();
            searchBox.SelectAll();
        }

        /// <summary>
        /// Text typed in the window lands here: the box takes the focus, so the typing goes on in it.
        /// </summary>
        private static void SearchPatternChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ToolBar toolBar = (ToolBar)sender;
            if (!toolBar.searchBox.IsKeyboardFocused)
            {
                toolBar.searchBox.Focus();
                // The binding writes the new text into the box after this callback, so the caret
                // goes after the text once that is done.
                toolBar.Dispatcher.BeginInvoke(new Action(delegate { toolBar.searchBox.CaretIndex = toolBar.searchBox.Text.Length; }));
            }
        }

        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= ToolBar_Loaded;
            if (DesignerDetector.IsDesignMode)
                return;

            Engine.Context.SearchStarted += delegate { SetSearching(true); };
            Engine.Context.SearchCompleted += delegate { SetSearching(false); };
            Engine.Context.SearchCancelled += delegate { SetSearching(false); };
        }

        private void SetSearching(bool value)
        {
            searching = value;
            searchButton.Content = value ? "Cancel" : "Search";
        }

        private void searchButton_Click(object sender, RoutedEventArgs e)
        {
            if (searching)
                Engine.Context.CancelSearch();
            else
                Engine.Context.RunSearch(SearchPattern);
        }

        private void searchBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Engine.Context.RunSearch(SearchPattern);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape && searching)
            {
                Engine.Context.CancelSearch();
                e.Handled = true;
            }
        }
    }
}
