/*
 * Static fields are created once, when the class is first used, so every binding refers to the
 * same command instance. A command does nothing until an element's CommandBindings gives it a
 * handler.
 */
using System.Windows.Input;

namespace Ixnerix.reView
{
    /// <summary>
    /// Routed commands of the main window, with the label WPF shows (Text) and an identifier (Name).
    /// </summary>
    public static class Commands
    {
        public static RoutedUICommand OpenAttachment =
            new RoutedUICommand("Open attachment", "openAttachment", typeof(Commands));
        public static RoutedUICommand OpenRecent =
            new RoutedUICommand("Recent", "openRecent", typeof(Commands));
        /// <summary>
        /// Saving one attachment and saving all of them are separate commands, so each can be
        /// enabled and bound on its own.
        /// </summary>
        public static RoutedUICommand SaveAttachment =
            new RoutedUICommand("Save attachment", "saveAttachment", typeof(Commands));
        public static RoutedUICommand SaveAllAttachments =
            new RoutedUICommand("Save all attachments", "saveAllAttachments", typeof(Commands));
        /// <summary>
        /// Reply and Reply to all each keep their own CanExecute and handler.
        /// </summary>
        public static RoutedUICommand Reply =
            new RoutedUICommand("Reply", "reply", typeof(Commands));
        public static RoutedUICommand ReplyToAll =
            new RoutedUICommand("Reply to all", "replyToAll", typeof(Commands));
        /// <summary>
        /// The CommandParameter names the viewing mode to switch to.
        /// </summary>
        public static RoutedUICommand ToggleViewerMode =
            new RoutedUICommand("Viewing mode", "toggleViewerMode", typeof(Commands));
        /// <summary>
        /// None of the commands is given an input gesture, so any shortcut key has to come from
        /// InputBindings.
        /// </summary>
        public static RoutedUICommand CopySenderAddress =
            new RoutedUICommand("Copy sender address", "copySenderAddress", typeof(Commands));
        public static RoutedUICommand CopyAllAddresses =
            new RoutedUICommand("Copy all addresses", "copyAllAddresses", typeof(Commands));
    }
}
