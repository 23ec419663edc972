/*
 * Wraps each physical quantity as a small XML entity whose number is the element's text and whose
 * unit is a fixed read-only string. The types share one shape and differ only in type name and
 * unit text. The type name selects the schema type, and with it the limit given in each summary.
 * No setter checks these limits: any double, including NaN, is stored as given. Unit has no
 * setter, so XmlSerializer skips it.
 */
using System.Xml.Serialization;

namespace Solsalix.SyncAxisConfig.Model.Entities
{
    /// <summary>Duration in seconds.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class Duration : EntityBase
    {
        private double value;
        /// <summary>
        /// Applies to every type in this file: XmlText makes the value the element's whole text, so
        /// the element carries no attributes.
        /// </summary>
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "s"; } }
    }

    /// <summary>Duration in seconds, at most 1 s.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class DurationMax1s : EntityBase
    {
        private double value;
        /// <summary>
        /// The 1 s upper bound is not checked here; a value of 2 is stored unchanged.
        /// </summary>
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "s"; } }
    }

    /// <summary>Duration in seconds, at least 1/64 us.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class DurationMin1over64us : EntityBase
    {
        private double value;
        /// <summary>
        /// The lower bound is not checked here either; 0 or a negative value is stored as given.
        /// </summary>
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "s"; } }
    }

    /// <summary>Time shift in seconds; may be negative.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class TimeShift : EntityBase
    {
        private double value;
        /// <summary>
        /// Negative values are stored as they are; the sign gives the direction of the shift.
        /// </summary>
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "s"; } }
    }

    /// <summary>Time shift in seconds, at most 1 s; may be negative.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class TimeShiftMax1s : EntityBase
    {
        private double value;
        /// <summary>
        /// Combines the sign freedom of TimeShift with the 1 s bound of DurationMax1s, neither of
        /// which is checked.
        /// </summary>
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "s"; } }
    }

    /// <summary>Velocity in mm/s.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class Velocity : EntityBase
    {
        private double value;
        /// <summary>
        /// Differs from ZeroVelocity only in its schema type. Both accept any double here, so only
        /// the schema tells the allowed ranges apart.
        /// </summary>
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "mm/s"; } }
    }

    /// <summary>Velocity in mm/s; zero is allowed.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class ZeroVelocity : EntityBase
    {
        private double value;
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "mm/s"; } }
    }

    /// <summary>Acceleration in mm/s^2.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class Acceleration : EntityBase
    {
        private double value;
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "mm/s^2"; } }
    }

    /// <summary>Jerk in mm/s^3.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class Jerk : EntityBase
    {
        private double value;
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "mm/s^3"; } }
    }

    /// <summary>Length in mm.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class Length : EntityBase
    {
        private double value;
        /// <summary>
        /// Plain length; the setter does not check its sign.
        /// </summary>
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "mm"; } }
    }

    /// <summary>Length in mm that is not zero.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class NonZeroLength : EntityBase
    {
        private double value;
        /// <summary>
        /// Zero is not rejected by the setter; a value of 0 is stored like any other.
        /// </summary>
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "mm"; } }
    }

    /// <summary>Angular velocity in rad/s.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class RadVelocity : EntityBase
    {
        private double value;
        /// <summary>
        /// Angular counterpart of Velocity: the same shape, but the unit text is rad/s instead of
        /// mm/s.
        /// </summary>
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "rad/s"; } }
    }

    /// <summary>Angular acceleration in rad/s^2.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class RadAcceleration : EntityBase
    {
        private double value;
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "rad/s^2"; } }
    }

    /// <summary>Angular jerk in rad/s^3.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class RadJerk : EntityBase
    {
        private double value;
        /// <summary>
        /// Like the other angular types, it keeps radians in the unit text, and no value is
        /// converted.
        /// </summary>
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "rad/s^3"; } }
    }
}
