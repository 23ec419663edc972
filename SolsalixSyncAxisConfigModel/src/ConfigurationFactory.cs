using Solsalix.SyncAxisConfig.Model.Entities;

namespace Solsalix.SyncAxisConfig.Model
{
    /// <summary>Use this class to instanciate new configuration instances with default values.</summary>
    public static class ConfigurationFactory
    {
        /// <summary>Instanciates new configuration instance with default values.</summary>
        /// <remarks>This instance uses the following methods for instanciating the sub-element: 
        /// <see cref="NewGeneralConfig"/>, <see cref="NewRTCConfig"/>, ...</remarks>
        /// <returns>Returns the new instance.</returns>
        public static Configuration NewConfigruation()
        {
            // Each sub-config comes from its own factory method, so a new default for one section
            // only needs to change that method; trajectory and IO initialisation sections are not
            // set here and stay null.
            return new Configuration
                {
                    GeneralConfig = NewGeneralConfig(),
                    RTCConfig = NewRTCConfig(),
                    ScanDeviceConfig = NewScanDeviceConfig(),
                    LaserConfig = NewLaserConfig(),
                    MotionDecompositionConfig = NewMotionDecompositionConfigType(),
                    StageConfig = NewStageConfig()
                };
        }

        /// <summary>
        /// Unlike the other factories this delegates to the type's own CreateNew rather than
        /// calling InitNew on a fresh instance.
        /// </summary>
        public static MotionDecompositionConfigType NewMotionDecompositionConfigType()
        {
            return MotionDecompositionConfigType.CreateNew();
        }

        /// <summary>Instanciates new general configuration instance.</summary>
        /// <returns>Returns the new instance.</returns>
        public static GeneralConfigType NewGeneralConfig()
        {
            var config = new GeneralConfigType();
            // InitNew fills in the defaults; the constructor alone leaves the instance
            // uninitialised.
            config.InitNew();
            return config;
        }

        /// <summary>Instanciates new RTC configuration instance.</summary>
        /// <returns>Returns the new instance.</returns>
        public static RTCConfigType NewRTCConfig()
        {
            var config = new RTCConfigType();
            config.InitNew();
            return config;
        }

        /// <summary>Instanciates new ScanDevice configuration instance.</summary>
        /// <returns>Returns the new instance.</returns>
        public static ScanDeviceConfigType NewScanDeviceConfig()
        {
            // InitNew returns the instance itself, so its result can be returned directly.
            return new ScanDeviceConfigType().InitNew();
        }

        /// <summary>Instanciates new laser device configuration instance.</summary>
        /// <returns>Returns the new instance.</returns>
        public static LaserConfigType NewLaserConfig()
        {
            // No initialisation step here, so the laser section holds only what its constructor
            // sets.
            return new LaserConfigType();
        }

        /// <summary>Instanciates new trajectory configuration instance.</summary>
        /// <returns>Returns the new instance.</returns>
        public static TrajectoryConfigType NewTrajectoryConfig()
        {
            return new TrajectoryConfigType();
        }

        /// <summary>Instanciates new stage configuration instance.</summary>
        /// <returns>Returns the new instance.</returns>
        public static StageConfigType NewStageConfig()
        {
            // A new stage configuration always starts with exactly one stage, built by
            // StageType.CreateNew.
            return new StageConfigType()
            {
                StageList = new StageListType()
                {
                    Stage = new[]
                    {
                        StageType.CreateNew()
                    }
                }
            };
        }

        /// <summary>Instanciates new IO initialisation configuration instance.</summary>
        /// <returns>Returns the new instance.</returns>
        public static IOInitialisationConfigType NewIOInitialisationConfigType()
        {
            return new IOInitialisationConfigType();
        }
    }
}
