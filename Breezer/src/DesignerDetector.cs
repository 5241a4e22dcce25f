using System.ComponentModel;
using System.Windows;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// Tells whether the code runs inside a XAML designer rather than the program.
    /// </summary>
    public static class DesignerDetector
    {
        public static bool IsDesignMode
        {
            get { return DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
        }
    }
}
