// Stand-in for the Windows API Code Pack's GlassWindow, which is not served here. There is no glass:
// a plain window whose composition never changes and that has nothing to exclude from the glass.
using System;
using System.Windows;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class AeroGlassCompositionChangedEvenArgs : EventArgs
    {
        public AeroGlassCompositionChangedEvenArgs(bool glassAvailable)
        {
            GlassAvailable = glassAvailable;
        }

        public bool GlassAvailable { get; private set; }
    }

    public class GlassWindow : Window
    {
        /// <summary>Never raised: the plain window has no glass composition to change.</summary>
        public event EventHandler<AeroGlassCompositionChangedEvenArgs> AeroGlassCompositionChanged
        {
            add { }
            remove { }
        }

        public void ExcludeElementFromAeroGlass(FrameworkElement element)
        {
        }

        public void SetAeroGlassTransparency()
        {
        }
    }
}
