/*
 * Stores three user-scoped integer settings through the ApplicationSettingsBase indexer, each
 * reading 0 until a saved value is loaded, and shares one synchronized instance through Default
 * for the whole program.
 */
using System.Configuration;

namespace TrajectoryViewer.Properties
{
    /// <summary>
    /// User settings kept between runs; the enums are stored as their int values.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int DataType
        {
            // The indexer key must equal the property name, or the lookup throws; the cast unboxes
            // the stored int.
            get { return (int)this["DataType"]; }
            set { this["DataType"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int DeviceType
        {
            get { return (int)this["DeviceType"]; }
            set { this["DeviceType"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int JumpType
        {
            get { return (int)this["JumpType"]; }
            set { this["JumpType"] = value; }
        }
    }
}
