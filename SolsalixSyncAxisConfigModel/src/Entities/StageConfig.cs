/*
 * Describes the stage configuration: a list of stages, each with dynamic limits and a work area,
 * plus a delay shift, the CTIME duration and a monitoring level. StageType.CreateNew fills in only
 * the limits and leaves the work area null. SetNullsToDefaults can also be called on a loaded
 * stage whose limits are partly missing, because it fills only the absent values.
 */
using System.Xml.Serialization;

namespace Solsalix.SyncAxisConfig.Model.Entities
{
    [XmlType(Namespace = "syncAXIS")]
    public class StageConfigType : EntityBase
    {
        private StageListType stageList;
        private TimeShiftMax1s delayShift;
        private DurationMax1s ctime;
        private StageConfigTypeMonitoringLevel monitoringLevel;

        public StageListType StageList { get { return stageList; } set { Set(ref stageList, value); } }
        public TimeShiftMax1s DelayShift { get { return delayShift; } set { Set(ref delayShift, value); } }
        /// <summary>
        /// A duration in seconds limited to 1 s by its schema type; the setter does not check it.
        /// </summary>
        public DurationMax1s CTIME { get { return ctime; } set { Set(ref ctime, value); } }
        /// <summary>
        /// Written as the enum member's name in an attribute of the stage configuration element.
        /// </summary>
        [XmlAttribute] public StageConfigTypeMonitoringLevel MonitoringLevel { get { return monitoringLevel; } set { Set(ref monitoringLevel, value); } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class StageListType : EntityBase
    {
        private StageType[] stage;

        /// <summary>
        /// Each stage is written as a repeated Stage element inside StageList.
        /// </summary>
        [XmlElement("Stage")] public StageType[] Stage { get { return stage; } set { Set(ref stage, value); } }
    }

    /// <summary>A stage with its dynamic limits and its work area.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class StageType : EntityBase
    {
        private StageDynamicLimitsType stageDynamicLimits;
        private RectangleType workArea;

        public StageDynamicLimitsType StageDynamicLimits { get { return stageDynamicLimits; } set { Set(ref stageDynamicLimits, value); } }
        public RectangleType WorkArea { get { return workArea; } set { Set(ref workArea, value); } }

        /// <summary>Creates a stage with default dynamic limits.</summary>
        public static StageType CreateNew()
        {
            // WorkArea stays null until set.
            return new StageType { StageDynamicLimits = StageDynamicLimitsType.CreateNew() };
        }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class StageDynamicLimitsType : EntityBase
    {
        // Default limits: velocity (mm/s), acceleration (mm/s^2), jerk (mm/s^3). Plain placeholder
        // values made up for this model, not data of a real stage.
        private const double DefaultVelocity = 100;
        private const double DefaultAcceleration = 1000;
        private const double DefaultJerk = 100000;

        private Velocity velocity;
        private Acceleration acceleration;
        private Jerk jerk;

        public Velocity Velocity { get { return velocity; } set { Set(ref velocity, value); } }
        public Acceleration Acceleration { get { return acceleration; } set { Set(ref acceleration, value); } }
        public Jerk Jerk { get { return jerk; } set { Set(ref jerk, value); } }

        /// <summary>Creates limits with every value at its default.</summary>
        public static StageDynamicLimitsType CreateNew()
        {
            // A fresh instance has all three limits null, so the next call fills every one of
            // them.
            var limits = new StageDynamicLimitsType();
            limits.SetNullsToDefaults();
            return limits;
        }

        /// <summary>Gives each missing limit its default value; present limits are kept.</summary>
        public void SetNullsToDefaults()
        {
            // Only null limits are replaced. A loaded limit with Value 0 counts as present and is
            // kept as 0.
            if (Velocity == null) Velocity = new Velocity { Value = DefaultVelocity };
            if (Acceleration == null) Acceleration = new Acceleration { Value = DefaultAcceleration };
            if (Jerk == null) Jerk = new Jerk { Value = DefaultJerk };
        }
    }

    /// <summary>A rectangular range in mm; the Z direction is optional.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class RectangleType : EntityBase
    {
        private RangeType xDirection;
        private RangeType yDirection;
        /// <summary>
        /// Any of the three ranges may be null; nothing here fills them.
        /// </summary>
        private RangeType zDirection;

        public RangeType XDirection { get { return xDirection; } set { Set(ref xDirection, value); } }
        public RangeType YDirection { get { return yDirection; } set { Set(ref yDirection, value); } }
        public RangeType ZDirection { get { return zDirection; } set { Set(ref zDirection, value); } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class RangeType : EntityBase
    {
        private double min;
        private double max;

        /// <summary>
        /// Min and Max are not checked against each other. Min 5 with Max 1 is stored as given.
        /// </summary>
        [XmlAttribute] public double Min { get { return min; } set { Set(ref min, value); } }
        [XmlAttribute] public double Max { get { return max; } set { Set(ref max, value); } }
        /// <summary>
        /// Only a getter, so the unit text is not serialized.
        /// </summary>
        public string Unit { get { return "mm"; } }
    }
}
