namespace Solsalix.SyncAxisConfig.Properties
{
    /// <summary>
    /// User settings (Settings.settings): the widths of the editor and XML columns, 0 when unset.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double EditorGridLength
        {
            get { return ((double)(this["EditorGridLength"])); }
            set { this["EditorGridLength"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double XmlGridLength
        {
            get { return ((double)(this["XmlGridLength"])); }
            set { this["XmlGridLength"] = value; }
        }
    }
}
