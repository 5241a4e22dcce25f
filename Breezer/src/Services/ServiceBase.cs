using System.Windows;

namespace Ixnerix.Breezer.Services
{
    /// <summary>
    /// Base of the services: dependency objects that share the program's settings.
    /// </summary>
    public abstract class ServiceBase : DependencyObject
    {
        public static Properties.Settings Settings
        {
            get { return Properties.Settings.Default; }
        }
    }
}
