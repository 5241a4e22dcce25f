/*
 * Defines typed settings on top of ApplicationSettingsBase. Each property reads or writes the base
 * indexer under its own name and casts the stored object. Application-scoped values have only
 * getters, while user-scoped ones can be set. When no stored value exists, the provider converts
 * the DefaultSettingValue string to the property's type, and changes are kept only when Save is
 * called. All access goes through the one synchronized Default instance.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Windows;

namespace Ixnerix.Breezer.Properties {
    /// <summary>
    ///   The settings of Breezer, kept by the .NET settings provider between runs.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so the indexer can be used from several threads; the
        /// cast is needed because it returns the base type.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get { return defaultInstance; }
        }
        
        #region Product
        
        /// <summary>
        /// Application-scoped settings are read-only at run time and Save does not write them, so
        /// this group has no setters.
        /// </summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("Ixnerix Breezer")]
        public string ProductName {
            // The casts unbox the stored object, so a stored value of another type throws
            // InvalidCastException.
            get { return ((string)(this["ProductName"])); }
        }
        
        /// <summary>Opened on the first run; the identity query is appended.</summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("https://www.vendor.example/breezer/releasenotes")]
        public string ReleaseNotesUrl {
            get { return ((string)(this["ReleaseNotesUrl"])); }
        }
        
        /// <summary>
        /// Application-scoped like the release notes, so a user's saved settings never change it.
        /// </summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("https://www.vendor.example/breezer/download")]
        public string BetaExpirationUri {
            get { return ((string)(this["BetaExpirationUri"])); }
        }
        
        /// <summary>The end of the beta; DateTime.MaxValue is no end.</summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("9999-12-31T23:59:59")]
        public DateTime BetaExpirationDate {
            get { return ((DateTime)(this["BetaExpirationDate"])); }
        }
        
        #endregion
        #region Usage
        
        [UserScopedSetting()]
        [DefaultSettingValue("0")]
        public int RunCount {
            get { return ((int)(this["RunCount"])); }
            set { this["RunCount"] = value; }
        }
        
        /// <summary>
        /// Starts true for a user with no stored settings, until a caller sets it to false and
        /// saves.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool FirstRun {
            get { return ((bool)(this["FirstRun"])); }
            set { this["FirstRun"] = value; }
        }
        
        /// <summary>Made on the first run, carried by the identity query.</summary>
        [UserScopedSetting()]
        [DefaultSettingValue("00000000-0000-0000-0000-000000000000")]
        public Guid LastUsageReportIdentity {
            // Converted to and from its string form by the Guid type converter.
            get { return ((Guid)(this["LastUsageReportIdentity"])); }
            set { this["LastUsageReportIdentity"] = value; }
        }
        
        /// <summary>
        /// Has no DefaultSettingValue, so the getter returns null until a collection is assigned.
        /// </summary>
        [UserScopedSetting()]
        public StringCollection PinnedFolders {
            get { return ((StringCollection)(this["PinnedFolders"])); }
            set { this["PinnedFolders"] = value; }
        }
        
        /// <summary>
        /// Both last-selection settings start empty.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string LastFolderSelected {
            get { return ((string)(this["LastFolderSelected"])); }
            set { this["LastFolderSelected"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string LastFileSelected {
            get { return ((string)(this["LastFileSelected"])); }
            set { this["LastFileSelected"] = value; }
        }
        
        #endregion
        #region Window
        
        /// <summary>
        /// Rect's type converter turns the default into a zero-size rectangle at the origin.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("0,0,0,0")]
        public Rect WorkspaceWindowBounds {
            get { return ((Rect)(this["WorkspaceWindowBounds"])); }
            set { this["WorkspaceWindowBounds"] = value; }
        }
        
        /// <summary>
        /// The default is parsed as the WindowState member of that name.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("Normal")]
        public WindowState WorkspaceWindowState {
            get { return ((WindowState)(this["WorkspaceWindowState"])); }
            set { this["WorkspaceWindowState"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool EnableGlassWindow {
            get { return ((bool)(this["EnableGlassWindow"])); }
            set { this["EnableGlassWindow"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool ShowWaveScrubber {
            get { return ((bool)(this["ShowWaveScrubber"])); }
            set { this["ShowWaveScrubber"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        public bool ShowLayeredPlayerOnStartup {
            get { return ((bool)(this["ShowLayeredPlayerOnStartup"])); }
            set { this["ShowLayeredPlayerOnStartup"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        public bool AutoHideIfDocked {
            get { return ((bool)(this["AutoHideIfDocked"])); }
            set { this["AutoHideIfDocked"] = value; }
        }
        
        /// <summary>Milliseconds the mouse rests on a docked window before it opens.</summary>
        [UserScopedSetting()]
        [DefaultSettingValue("500")]
        public int UndockingDelayOnMouseOverGrip {
            get { return ((int)(this["UndockingDelayOnMouseOverGrip"])); }
            set { this["UndockingDelayOnMouseOverGrip"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("320")]
        public double DockedWindowWidth {
            // A double, so the default is parsed as a floating-point width.
            get { return ((double)(this["DockedWindowWidth"])); }
            set { this["DockedWindowWidth"] = value; }
        }
        
        #endregion
        #region Browsing and playback
        
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool StartSearchOnKeyDown {
            get { return ((bool)(this["StartSearchOnKeyDown"])); }
            set { this["StartSearchOnKeyDown"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool RestorePrevinousViewOnSearchCancelled {
            get { return ((bool)(this["RestorePrevinousViewOnSearchCancelled"])); }
            set { this["RestorePrevinousViewOnSearchCancelled"] = value; }
        }
        
        /// <summary>Watch the shown folder for changes.</summary>
        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        public bool EnableLiveSync {
            get { return ((bool)(this["EnableLiveSync"])); }
            set { this["EnableLiveSync"] = value; }
        }
        
        /// <summary>Read cues, tags and tempo of each file listed.</summary>
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool DeepScanEnabled {
            get { return ((bool)(this["DeepScanEnabled"])); }
            set { this["DeepScanEnabled"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("True")]
        public bool PreviewOnFileSelection {
            get { return ((bool)(this["PreviewOnFileSelection"])); }
            set { this["PreviewOnFileSelection"] = value; }
        }
        
        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        public bool StopPlayerOnWindowDeactivation {
            get { return ((bool)(this["StopPlayerOnWindowDeactivation"])); }
            set { this["StopPlayerOnWindowDeactivation"] = value; }
        }
        
        /// <summary>"WASPI", "DirectSound", an ASIO driver name, or empty for the default device.</summary>
        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string AudioDriver {
            get { return ((string)(this["AudioDriver"])); }
            set { this["AudioDriver"] = value; }
        }
        
        #endregion
    }
}
