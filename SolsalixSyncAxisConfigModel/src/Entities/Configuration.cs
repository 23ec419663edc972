using System.Xml.Serialization;

namespace Solsalix.SyncAxisConfig.Model.Entities
{
    /// <summary>Root of a configuration file; a new instance carries the newest file version.</summary>
    [XmlType(Namespace = "syncAXIS")]
    [XmlRoot("Configuration", Namespace = "syncAXIS", IsNullable = false)]
    public class Configuration : EntityBase
    {
        private GeneralConfigType generalConfig;
        private RTCConfigType rtcConfig;
        private ScanDeviceConfigType scanDeviceConfig;
        private LaserConfigType laserConfig;
        private IOInitialisationConfigType ioInitialisationConfig;
        private TrajectoryConfigType trajectoryConfig;
        private StageConfigType stageConfig;
        private MotionDecompositionConfigType motionDecompositionConfig;
        private string version = "1.8";

        public GeneralConfigType GeneralConfig { get { return generalConfig; } set { Set(ref generalConfig, value); } }
        public RTCConfigType RTCConfig { get { return rtcConfig; } set { Set(ref rtcConfig, value); } }
        public ScanDeviceConfigType ScanDeviceConfig { get { return scanDeviceConfig; } set { Set(ref scanDeviceConfig, value); } }
        public LaserConfigType LaserConfig { get { return laserConfig; } set { Set(ref laserConfig, value); } }
        public IOInitialisationConfigType IOInitialisationConfig { get { return ioInitialisationConfig; } set { Set(ref ioInitialisationConfig, value); } }
        public TrajectoryConfigType TrajectoryConfig { get { return trajectoryConfig; } set { Set(ref trajectoryConfig, value); } }
        public StageConfigType StageConfig { get { return stageConfig; } set { Set(ref stageConfig, value); } }
        public MotionDecompositionConfigType MotionDecompositionConfig { get { return motionDecompositionConfig; } set { Set(ref motionDecompositionConfig, value); } }

        /// <summary>File format version; the serializer migrates older versions to the newest.</summary>
        [XmlAttribute] public string Version { get { return version; } set { Set(ref version, value); } }

        /// <summary>True when the file was loaded in an older version and migrated.</summary>
        [XmlIgnore] public bool IsMigrated { get; set; }

        /// <summary>The version of the file before migration.</summary>
        [XmlIgnore] public string PreviousVersion { get; set; }
    }
}
