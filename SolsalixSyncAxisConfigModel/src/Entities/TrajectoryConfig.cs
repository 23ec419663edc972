/*
 * Describes the trajectory settings in three parts. The mark section holds the laser switch timing
 * and the jump, mark and minimal mark speeds. The geometry section holds the blend and spline
 * modes with their length limits. The third part is the vector resolution. Each CreateNew factory
 * returns a partial tree: the mark section gets an empty laser switch section, and the geometry
 * section gets both modes set to Off with no lengths.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Solsalix.SyncAxisConfig.Model.Entities
{
    [XmlType(Namespace = "syncAXIS")]
    public class TrajectoryConfigType : EntityBase
    {
        private MarkConfigType markConfig;
        private GeometryConfigType geometryConfig;
        /// <summary>
        /// The nonzero rule comes from the schema type only; a value of 0 is still stored.
        /// </summary>
        private NonZeroLength vectorResolution;

        public MarkConfigType MarkConfig { get { return markConfig; } set { Set(ref markConfig, value); } }
        public GeometryConfigType GeometryConfig { get { return geometryConfig; } set { Set(ref geometryConfig, value); } }
        public NonZeroLength VectorResolution { get { return vectorResolution; } set { Set(ref vectorResolution, value); } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class MarkConfigType : EntityBase
    {
        private LaserSwitchConfigType laserSwitchConfig;
        private Velocity jumpSpeed;
        private Velocity markSpeed;
        /// <summary>
        /// Typed as ZeroVelocity so that 0 is a valid minimal mark speed, unlike the jump and mark
        /// speeds.
        /// </summary>
        private ZeroVelocity minimalMarkSpeed;

        public LaserSwitchConfigType LaserSwitchConfig { get { return laserSwitchConfig; } set { Set(ref laserSwitchConfig, value); } }
        public Velocity JumpSpeed { get { return jumpSpeed; } set { Set(ref jumpSpeed, value); } }
        public Velocity MarkSpeed { get { return markSpeed; } set { Set(ref markSpeed, value); } }
        public ZeroVelocity MinimalMarkSpeed { get { return minimalMarkSpeed; } set { Set(ref minimalMarkSpeed, value); } }

        /// <summary>Creates a mark configuration with its laser switch section and no speeds.</summary>
        public static MarkConfigType CreateNew()
        {
            // The laser switch section's three times stay null, as do all three speeds.
            return new MarkConfigType { LaserSwitchConfig = new LaserSwitchConfigType() };
        }
    }

    /// <summary>Laser switch timing in seconds.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class LaserSwitchConfigType : EntityBase
    {
        private TimeShift laserPreTriggerTime;
        private TimeShiftMax1s laserSwitchOffsetTime;
        private DurationMin1over64us laserMinOffTime;

        public TimeShift LaserPreTriggerTime { get { return laserPreTriggerTime; } set { Set(ref laserPreTriggerTime, value); } }
        public TimeShiftMax1s LaserSwitchOffsetTime { get { return laserSwitchOffsetTime; } set { Set(ref laserSwitchOffsetTime, value); } }
        public DurationMin1over64us LaserMinOffTime { get { return laserMinOffTime; } set { Set(ref laserMinOffTime, value); } }
        /// <summary>
        /// Only a getter, so the unit is not serialized. It applies to all three timing values
        /// above.
        /// </summary>
        public string Unit { get { return "s"; } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class GeometryConfigType : EntityBase
    {
        private Length maxBlendRadius;
        private Length approxBlendLimit;
        private Length splineConversionLengthLimit;
        private GeometryConfigTypeBlendMode blendMode;
        private GeometryConfigTypeSplineMode splineMode;
        private bool autoCyclicGeometry;

        public Length MaxBlendRadius { get { return maxBlendRadius; } set { Set(ref maxBlendRadius, value); } }
        public Length ApproxBlendLimit { get { return approxBlendLimit; } set { Set(ref approxBlendLimit, value); } }
        public Length SplineConversionLengthLimit { get { return splineConversionLengthLimit; } set { Set(ref splineConversionLengthLimit, value); } }
        [XmlAttribute] public GeometryConfigTypeBlendMode BlendMode { get { return blendMode; } set { Set(ref blendMode, value); } }
        [XmlAttribute] public GeometryConfigTypeSplineMode SplineMode { get { return splineMode; } set { Set(ref splineMode, value); } }
        /// <summary>
        /// XmlSerializer omits this attribute while it is false. The two mode attributes have no
        /// DefaultValue, so they are always written.
        /// </summary>
        [XmlAttribute, DefaultValue(false)] public bool AutoCyclicGeometry { get { return autoCyclicGeometry; } set { Set(ref autoCyclicGeometry, value); } }

        /// <summary>Creates a geometry configuration with blending and splines off and no length limits.</summary>
        public static GeometryConfigType CreateNew()
        {
            // Setting both modes explicitly keeps the result independent of which member each enum
            // declares first.
            return new GeometryConfigType { BlendMode = GeometryConfigTypeBlendMode.Off, SplineMode = GeometryConfigTypeSplineMode.Off };
        }
    }
}
