/*
 * Holds the laser section: port assignment, output and standby pulses, delays, control flags and
 * automatic laser control. Automatic laser control lists its active channels and keeps one
 * configuration per channel. Each channel configuration has a shift, a radius-factor curve, a
 * velocity-factor curve and a default output; the channel types differ only in their fixed Unit or
 * Format label. Each curve stores its points as an array, written as repeated DataPoint elements.
 * Every setter raises PropertyChanged only for its own object, so an edit deep inside a curve is
 * not reported by the objects that contain it.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Solsalix.SyncAxisConfig.Model.Entities
{
    [XmlType(Namespace = "syncAXIS")]
    public class LaserConfigType : EntityBase
    {
        private LaserConfigTypeAutomaticLaserControl automaticLaserControl;
        private LaserPortsConfigType laserPortCfg;
        private PulseConfigType laserOutput;
        private PulseConfigType laserStandby;
        private Duration qSwitchDelay;
        private Duration fPulseKillerLength;
        private LaserControlFlagsType laserControlFlags;
        private string laserMode;

        public LaserConfigTypeAutomaticLaserControl AutomaticLaserControl { get { return automaticLaserControl; } set { Set(ref automaticLaserControl, value); } }
        public LaserPortsConfigType LaserPortCfg { get { return laserPortCfg; } set { Set(ref laserPortCfg, value); } }
        public PulseConfigType LaserOutput { get { return laserOutput; } set { Set(ref laserOutput, value); } }
        public PulseConfigType LaserStandby { get { return laserStandby; } set { Set(ref laserStandby, value); } }
        public Duration QSwitchDelay { get { return qSwitchDelay; } set { Set(ref qSwitchDelay, value); } }
        public Duration FPulseKillerLength { get { return fPulseKillerLength; } set { Set(ref fPulseKillerLength, value); } }
        public LaserControlFlagsType LaserControlFlags { get { return laserControlFlags; } set { Set(ref laserControlFlags, value); } }
        /// <summary>
        /// LaserMode is free text with no check here. When it is null the attribute is omitted.
        /// </summary>
        [XmlAttribute] public string LaserMode { get { return laserMode; } set { Set(ref laserMode, value); } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class LaserConfigTypeAutomaticLaserControl : EntityBase
    {
        private ChannelType[] activeChannel;
        private ChannelConfigurationAnalogOutType analogOut1;
        private ChannelConfigurationAnalogOutType analogOut2;
        private ChannelConfigurationTimeType halfPeriod;
        private ChannelConfigurationTimeType pulseLength;
        private ChannelConfigurationDistanceType spotDistance;

        /// <summary>
        /// With XmlElement on the array, each entry becomes its own ActiveChannel element directly
        /// inside the parent, with no wrapping element, and each enum name is written as text, for
        /// example HalfPeriod. Duplicate entries are not rejected here.
        /// </summary>
        [XmlElement("ActiveChannel")] public ChannelType[] ActiveChannel { get { return activeChannel; } set { Set(ref activeChannel, value); } }
        /// <summary>
        /// The per-channel configurations are separate properties named like the ChannelType
        /// values. They are present or absent on their own, whatever ActiveChannel lists.
        /// </summary>
        public ChannelConfigurationAnalogOutType AnalogOut1 { get { return analogOut1; } set { Set(ref analogOut1, value); } }
        public ChannelConfigurationAnalogOutType AnalogOut2 { get { return analogOut2; } set { Set(ref analogOut2, value); } }
        public ChannelConfigurationTimeType HalfPeriod { get { return halfPeriod; } set { Set(ref halfPeriod, value); } }
        public ChannelConfigurationTimeType PulseLength { get { return pulseLength; } set { Set(ref pulseLength, value); } }
        public ChannelConfigurationDistanceType SpotDistance { get { return spotDistance; } set { Set(ref spotDistance, value); } }
    }

    /// <summary>Analog output channel: the output is a normalised value 0..1.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class ChannelConfigurationAnalogOutType : EntityBase
    {
        private ChannelConfigurationTypeShift shift;
        private CharacteristicCurveRadiusFactorType radiusFactor;
        private CharacteristicCurveVelocityFactorType velocityFactor;
        private double defaultOutput;

        public ChannelConfigurationTypeShift Shift { get { return shift; } set { Set(ref shift, value); } }
        public CharacteristicCurveRadiusFactorType RadiusFactor { get { return radiusFactor; } set { Set(ref radiusFactor, value); } }
        public CharacteristicCurveVelocityFactorType VelocityFactor { get { return velocityFactor; } set { Set(ref velocityFactor, value); } }
        /// <summary>
        /// DefaultOutput has no DefaultValue, so it is always written, even when it is 0.
        /// </summary>
        [XmlAttribute] public double DefaultOutput { get { return defaultOutput; } set { Set(ref defaultOutput, value); } }
        /// <summary>
        /// The 0..1 range is only a label for display and is not enforced by the setter. Having no
        /// setter, it is not serialised.
        /// </summary>
        public string Format { get { return "0..1"; } }
    }

    /// <summary>Time channel (half period or pulse length) in seconds.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class ChannelConfigurationTimeType : EntityBase
    {
        private ChannelConfigurationTypeShift shift;
        private CharacteristicCurveRadiusFactorType radiusFactor;
        private CharacteristicCurveVelocityFactorType velocityFactor;
        private double defaultOutput;

        public ChannelConfigurationTypeShift Shift { get { return shift; } set { Set(ref shift, value); } }
        public CharacteristicCurveRadiusFactorType RadiusFactor { get { return radiusFactor; } set { Set(ref radiusFactor, value); } }
        public CharacteristicCurveVelocityFactorType VelocityFactor { get { return velocityFactor; } set { Set(ref velocityFactor, value); } }
        [XmlAttribute] public double DefaultOutput { get { return defaultOutput; } set { Set(ref defaultOutput, value); } }
        /// <summary>
        /// Unit has only a getter, so it is not written to the file; it only describes the value.
        /// </summary>
        public string Unit { get { return "s"; } }
    }

    /// <summary>Spot distance channel in mm.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class ChannelConfigurationDistanceType : EntityBase
    {
        private ChannelConfigurationTypeShift shift;
        private CharacteristicCurveRadiusFactorType radiusFactor;
        private CharacteristicCurveVelocityFactorType velocityFactor;
        private double defaultOutput;

        public ChannelConfigurationTypeShift Shift { get { return shift; } set { Set(ref shift, value); } }
        public CharacteristicCurveRadiusFactorType RadiusFactor { get { return radiusFactor; } set { Set(ref radiusFactor, value); } }
        public CharacteristicCurveVelocityFactorType VelocityFactor { get { return velocityFactor; } set { Set(ref velocityFactor, value); } }
        [XmlAttribute] public double DefaultOutput { get { return defaultOutput; } set { Set(ref defaultOutput, value); } }
        public string Unit { get { return "mm"; } }
    }

    /// <summary>Time shift of a channel in seconds; may be negative.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class ChannelConfigurationTypeShift : EntityBase
    {
        private double value;
        /// <summary>
        /// XmlText makes the number the element's own text, so a shift of -0.5 appears as the
        /// content of the Shift element rather than as an attribute.
        /// </summary>
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "s"; } }
    }

    /// <summary>Factor applied to a channel's output depending on the curve radius.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class CharacteristicCurveRadiusFactorType : EntityBase
    {
        private CharacteristicCurveRadiusFactorTypeDataPoint[] dataPoint;
        private bool enabled;

        /// <summary>
        /// Each point becomes one DataPoint element, written and read in array order. Set compares
        /// the array by reference, so editing a point in place does not raise DataPoint here. An
        /// absent Enabled attribute reads as false.
        /// </summary>
        [XmlElement("DataPoint")] public CharacteristicCurveRadiusFactorTypeDataPoint[] DataPoint { get { return dataPoint; } set { Set(ref dataPoint, value); } }
        [XmlAttribute, DefaultValue(false)] public bool Enabled { get { return enabled; } set { Set(ref enabled, value); } }
        public string RadiusUnit { get { return "mm"; } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class CharacteristicCurveRadiusFactorTypeDataPoint : EntityBase
    {
        private double radius;
        private double factor;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create the points while loading.
        /// </summary>
        public CharacteristicCurveRadiusFactorTypeDataPoint()
        {
        }

        /// <summary>
        /// Fills the fields directly, bypassing Set, so building a point raises no PropertyChanged.
        /// </summary>
        public CharacteristicCurveRadiusFactorTypeDataPoint(double radius, double factor)
        {
            this.radius = radius;
            this.factor = factor;
        }

        [XmlAttribute] public double Radius { get { return radius; } set { Set(ref radius, value); } }
        [XmlAttribute] public double Factor { get { return factor; } set { Set(ref factor, value); } }
    }

    /// <summary>Factor applied to a channel's output depending on the spot velocity.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class CharacteristicCurveVelocityFactorType : EntityBase
    {
        private CharacteristicCurveVelocityFactorTypeDataPoint[] dataPoint;
        private bool enabled;

        /// <summary>
        /// A velocity-factor curve behaves the same way as the radius curve: repeated DataPoint
        /// elements plus an Enabled flag that is omitted while false.
        /// </summary>
        [XmlElement("DataPoint")] public CharacteristicCurveVelocityFactorTypeDataPoint[] DataPoint { get { return dataPoint; } set { Set(ref dataPoint, value); } }
        [XmlAttribute, DefaultValue(false)] public bool Enabled { get { return enabled; } set { Set(ref enabled, value); } }
        public string VelocityUnit { get { return "mm/s"; } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class CharacteristicCurveVelocityFactorTypeDataPoint : EntityBase
    {
        private double velocity;
        private double factor;

        public CharacteristicCurveVelocityFactorTypeDataPoint()
        {
        }

        /// <summary>
        /// Like the radius point, this constructor writes the fields without notification. The
        /// parameterless one is needed for loading.
        /// </summary>
        public CharacteristicCurveVelocityFactorTypeDataPoint(double velocity, double factor)
        {
            this.velocity = velocity;
            this.factor = factor;
        }

        [XmlAttribute] public double Velocity { get { return velocity; } set { Set(ref velocity, value); } }
        [XmlAttribute] public double Factor { get { return factor; } set { Set(ref factor, value); } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class LaserPortsConfigType : EntityBase
    {
        private LaserPortType laserOn;
        private LaserPortType laser1;
        private LaserPortType laser2;

        /// <summary>
        /// None of the three ports has a DefaultValue, so all three are always written. A port
        /// never set keeps the first enum value, which is written as "0".
        /// </summary>
        [XmlAttribute] public LaserPortType LaserOn { get { return laserOn; } set { Set(ref laserOn, value); } }
        [XmlAttribute] public LaserPortType Laser1 { get { return laser1; } set { Set(ref laser1, value); } }
        [XmlAttribute] public LaserPortType Laser2 { get { return laser2; } set { Set(ref laser2, value); } }
    }

    /// <summary>Pulse half period and length in seconds.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class PulseConfigType : EntityBase
    {
        private double halfPeriod;
        private double pulseLength;

        /// <summary>
        /// The same type serves both LaserOutput and LaserStandby, so both are written as
        /// HalfPeriod and PulseLength attributes.
        /// </summary>
        [XmlAttribute] public double HalfPeriod { get { return halfPeriod; } set { Set(ref halfPeriod, value); } }
        [XmlAttribute] public double PulseLength { get { return pulseLength; } set { Set(ref pulseLength, value); } }
        public string Unit { get { return "s"; } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class LaserControlFlagsType : EntityBase
    {
        private bool laserDisable;
        private bool pulseSwitchSetting;
        private bool laserSignalPhaseShift;
        private bool laserOnSignalActiveLow;
        private bool laser1Laser2SignalActiveLow;
        private bool laserPulsesAtRisingEdge;
        private bool outputSynchronizationOn;

        /// <summary>
        /// Every control flag is false by default and is written only when true, so a file
        /// containing only the true flags loads back to the same state.
        /// </summary>
        [XmlAttribute, DefaultValue(false)] public bool LaserDisable { get { return laserDisable; } set { Set(ref laserDisable, value); } }
        [XmlAttribute, DefaultValue(false)] public bool PulseSwitchSetting { get { return pulseSwitchSetting; } set { Set(ref pulseSwitchSetting, value); } }
        [XmlAttribute, DefaultValue(false)] public bool LaserSignalPhaseShift { get { return laserSignalPhaseShift; } set { Set(ref laserSignalPhaseShift, value); } }
        [XmlAttribute, DefaultValue(false)] public bool LaserOnSignalActiveLow { get { return laserOnSignalActiveLow; } set { Set(ref laserOnSignalActiveLow, value); } }
        [XmlAttribute, DefaultValue(false)] public bool Laser1Laser2SignalActiveLow { get { return laser1Laser2SignalActiveLow; } set { Set(ref laser1Laser2SignalActiveLow, value); } }
        [XmlAttribute, DefaultValue(false)] public bool LaserPulsesAtRisingEdge { get { return laserPulsesAtRisingEdge; } set { Set(ref laserPulsesAtRisingEdge, value); } }
        [XmlAttribute, DefaultValue(false)] public bool OutputSynchronizationOn { get { return outputSynchronizationOn; } set { Set(ref outputSynchronizationOn, value); } }
    }
}
