/*
 * Holds the general section: log settings and simulation settings, each an entity whose setters
 * raise PropertyChanged through EntityBase.Set. InitNew fills a fresh section with starting values
 * and returns the same instance, so it can be chained right after construction. Booleans marked
 * DefaultValue(false) are left out of the XML by XmlSerializer while they are false, and they read
 * back as false when absent.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Solsalix.SyncAxisConfig.Model.Entities
{
    [XmlType(Namespace = "syncAXIS")]
    public class GeneralConfigType : EntityBase
    {
        private LogConfigType logConfig;
        private SimulationConfigType simulationConfig;

        public LogConfigType LogConfig { get { return logConfig; } set { Set(ref logConfig, value); } }
        public SimulationConfigType SimulationConfig { get { return simulationConfig; } set { Set(ref simulationConfig, value); } }

        /// <summary>Fills in the default log and simulation settings (plain placeholder values).</summary>
        public GeneralConfigType InitNew()
        {
            // Assigning through the property setters raises PropertyChanged for LogConfig and
            // SimulationConfig. EnableConsoleLogging is not set here, so it keeps false and is not
            // written.
            LogConfig = new LogConfigType
                {
                    LogfilePath = "log.txt",
                    Loglevel = LogConfigTypeLoglevel.Info,
                    EnableFilelogging = true,
                    MaxBackupFileCount = "5",
                    MaxLogfileSize = "10485760"
                };
            SimulationConfig = new SimulationConfigType { SimOutputFileDirectory = "." };
            // Returns this, so a call such as new GeneralConfigType().InitNew() yields the filled
            // section in one expression.
            return this;
        }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class LogConfigType : EntityBase
    {
        private string logfilePath;
        private LogConfigTypeLoglevel loglevel;
        private bool enableConsoleLogging;
        private bool enableFilelogging;
        private string maxBackupFileCount;
        private string maxLogfileSize;

        [XmlAttribute] public string LogfilePath { get { return logfilePath; } set { Set(ref logfilePath, value); } }
        [XmlAttribute] public LogConfigTypeLoglevel Loglevel { get { return loglevel; } set { Set(ref loglevel, value); } }
        [XmlAttribute, DefaultValue(false)] public bool EnableConsoleLogging { get { return enableConsoleLogging; } set { Set(ref enableConsoleLogging, value); } }
        /// <summary>
        /// This flag has no DefaultValue, so it is written whether it is true or false, unlike the
        /// flags marked DefaultValue(false).
        /// </summary>
        [XmlAttribute] public bool EnableFilelogging { get { return enableFilelogging; } set { Set(ref enableFilelogging, value); } }
        /// <summary>
        /// The counts and sizes are kept as strings and written exactly as given. Nothing here
        /// parses or checks them.
        /// </summary>
        [XmlAttribute] public string MaxBackupFileCount { get { return maxBackupFileCount; } set { Set(ref maxBackupFileCount, value); } }
        [XmlAttribute] public string MaxLogfileSize { get { return maxLogfileSize; } set { Set(ref maxLogfileSize, value); } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class SimulationConfigType : EntityBase
    {
        private bool simulationMode;
        private string simOutputFileDirectory;
        private bool binaryOutput;
        private bool disableFileOutput;

        [XmlAttribute, DefaultValue(false)] public bool SimulationMode { get { return simulationMode; } set { Set(ref simulationMode, value); } }
        /// <summary>
        /// A null directory is left out of the XML, because XmlSerializer omits string attributes
        /// that are null.
        /// </summary>
        [XmlAttribute] public string SimOutputFileDirectory { get { return simOutputFileDirectory; } set { Set(ref simOutputFileDirectory, value); } }
        [XmlAttribute, DefaultValue(false)] public bool BinaryOutput { get { return binaryOutput; } set { Set(ref binaryOutput, value); } }
        [XmlAttribute, DefaultValue(false)] public bool DisableFileOutput { get { return disableFileOutput; } set { Set(ref disableFileOutput, value); } }
    }
}
