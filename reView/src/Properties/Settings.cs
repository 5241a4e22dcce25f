/*
 * Exposes typed settings through ApplicationSettingsBase, reading and writing the base indexer by
 * property name and casting the result. Application-scoped entries are read-only and user-scoped
 * ones have setters, and all go through the synchronized Default instance. A changed value lasts
 * beyond the run only once Save is called. Being internal, the class is visible only inside its
 * own assembly.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Windows;

namespace Ixnerix.reView.Properties {
    /// <summary>
    ///   The user settings of reView, kept by the .NET settings provider between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized returns a thread-safe wrapper typed as the base class, hence the cast.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get { return defaultInstance; }
        }
        
        /// <summary>Window title, a format that takes the message subject.</summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("{0} - reView")]
        public string WindowTitle {
            // Meant for string.Format, which puts the subject in place of {0}; a subject of
            // "Hello" comes before the fixed suffix.
            get { return ((string)(this["WindowTitle"])); }
        }
        
        [ApplicationScopedSetting()]
        [DefaultSettingValue("Ixnerix reView")]
        public string ProductName {
            get { return ((string)(this["ProductName"])); }
        }
        
        [ApplicationScopedSetting()]
        [DefaultSettingValue("https://www.vendor.example/review/download")]
        public string BetaExpirationUri {
            get { return ((string)(this["BetaExpirationUri"])); }
        }
        
        /// <summary>The disclaimer page opened on the first run; the identity query is appended.</summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("https://www.vendor.example/review/releasenotes")]
        public string ReleaseNotesUrl {
            get { return ((string)(this["ReleaseNotesUrl"])); }
        }
        
        [ApplicationScopedSetting()]
        [DefaultSettingValue("False")]
        public bool Beta {
            // Application-scoped and off by default, so only the application's configuration can
            // turn it on.
            get { return ((bool)(this["Beta"])); }
        }
        
        /// <summary>The end of the beta; DateTime.MaxValue is no end.</summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("9999-12-31T23:59:59")]
        public DateTime BetaExpirationDate {
            get { return ((DateTime)(this["BetaExpirationDate"])); }
        }
        
        [UserScopedSetting()]
        public StringCollection RecentFiles {
            // Has no default value, so this is null until a collection is assigned.
            get { return ((StringCollection)(this["RecentFiles"])); }
            set { this["RecentFiles"] = value; }
        }
        
        /// <summary>How many trial reports were sent.</summary>
        [UserScopedSetting()]
        [DefaultSettingValue("0")]
        public int MailCounter {
            get { return ((int)(this["MailCounter"])); }
            set { this["MailCounter"] = value; }
        }
        
        /// <summary>Set by the first run; DateTime.MinValue until then.</summary>
        [UserScopedSetting()]
        [DefaultSettingValue("0001-01-01T00:00:00")]
        public DateTime UpdateFirstCheck {
            get { return ((DateTime)(this["UpdateFirstCheck"])); }
            set { this["UpdateFirstCheck"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool IsFirstRun {
            // Starts true for a user with no stored settings.
            get { return ((bool)(this["IsFirstRun"])); }
            set { this["IsFirstRun"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool CheckFileAssociation {
            get { return ((bool)(this["CheckFileAssociation"])); }
            set { this["CheckFileAssociation"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool AskForFileOnLauch {
            // The indexer key must equal the property name exactly, so renaming one means renaming
            // the other.
            get { return ((bool)(this["AskForFileOnLauch"])); }
            set { this["AskForFileOnLauch"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("10")]
        public int RecentFilesMaxCount {
            // A per-user number; nothing in this class limits RecentFiles to it.
            get { return ((int)(this["RecentFilesMaxCount"])); }
            set { this["RecentFilesMaxCount"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("0,0,0,0")]
        public Rect WorkspaceWindowBounds {
            // Rect's type converter turns the default into a zero-size rectangle at the origin.
            get { return ((Rect)(this["WorkspaceWindowBounds"])); }
            set { this["WorkspaceWindowBounds"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("Normal")]
        public WindowState WorkspaceWindowState {
            get { return ((WindowState)(this["WorkspaceWindowState"])); }
            set { this["WorkspaceWindowState"] = value; }
        }
        
        /// <summary>Cleared by the call to action's "do not show again".</summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool ShowCallToActionWindow {
            get { return ((bool)(this["ShowCallToActionWindow"])); }
            set { this["ShowCallToActionWindow"] = value; }
        }
    }
}
