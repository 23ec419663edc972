/*
 * Describes the scan device section of a configuration as XML-serialized entities: the devices
 * with their correction files and transformations, the scan head limits, and the mark and jump
 * dynamics. Every setter goes through EntityBase.Set, so PropertyChanged fires only when the value
 * really differs. SetDefaults and DetermineType convert in both directions between a preset name
 * and its three limit values. HasInverse tests whether a transformation matrix can be inverted.
 */
using System;
using System.Xml.Serialization;

namespace Solsalix.SyncAxisConfig.Model.Entities
{
    /// <summary>The scan devices with the scan head limits and the dynamics used for the calculation.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class ScanDeviceConfigType : EntityBase
    {
        private ScanDeviceType[] scanDevice;
        private ScanHeadDynamicLimitsType scanHeadDynamicLimits;
        private ScanHeadCalculationDynamicsType scanHeadCalculationDynamics;

        /// <summary>
        /// XmlElement on the array writes each device as a repeated ScanDevice element directly
        /// under this one, with no wrapping array element.
        /// </summary>
        [XmlElement("ScanDevice")] public ScanDeviceType[] ScanDevice { get { return scanDevice; } set { Set(ref scanDevice, value); } }
        public ScanHeadDynamicLimitsType ScanHeadDynamicLimits { get { return scanHeadDynamicLimits; } set { Set(ref scanHeadDynamicLimits, value); } }
        public ScanHeadCalculationDynamicsType ScanHeadCalculationDynamics { get { return scanHeadCalculationDynamics; } set { Set(ref scanHeadCalculationDynamics, value); } }

        /// <summary>
        /// Fills in the defaults: one scan device without correction file and with neutral
        /// transformations, the XL scan head limits and empty calculation dynamics.
        /// </summary>
        public ScanDeviceConfigType InitNew()
        {
            ScanDevice = new[]
                {
                    new ScanDeviceType
                        {
                            // The list is empty and its CorrectionFilePath array stays null, so
                            // the new device has no correction file yet.
                            CorrectionFileList = new CorrectionFileListType(),
                            Alignment = TransformationType.CreateNew(),
                            BasePartDisplacement = TransformationType.CreateNew()
                        }
                };
            // The limits object has to exist before SetDefaults, because SetDefaults writes onto
            // it.
            ScanHeadDynamicLimits = new ScanHeadDynamicLimitsType();
            ScanHeadDynamicLimits.SetDefaults(ScanHeadDynamicLimitsType.ScanHeadDeviceType.XL);
            // Acceleration and Jerk of both the mark and the jump dynamics remain null.
            ScanHeadCalculationDynamics = new ScanHeadCalculationDynamicsType
                {
                    MarkDynamics = new ScanHeadDynamicsType(),
                    JumpDynamics = new ScanHeadDynamicsType()
                };
            // Returning this lets the call be chained directly after construction.
            return this;
        }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class ScanDeviceType : EntityBase
    {
        private CorrectionFileListType correctionFileList;
        private TransformationType alignment;
        private TransformationType basePartDisplacement;
        /// <summary>
        /// While NameSpecified is false, Name keeps its default, the first enum value, Scanner1.
        /// </summary>
        private ScanDeviceNameType name;
        private bool nameSpecified;

        public CorrectionFileListType CorrectionFileList { get { return correctionFileList; } set { Set(ref correctionFileList, value); } }
        public TransformationType Alignment { get { return alignment; } set { Set(ref alignment, value); } }
        public TransformationType BasePartDisplacement { get { return basePartDisplacement; } set { Set(ref basePartDisplacement, value); } }
        [XmlAttribute] public ScanDeviceNameType Name { get { return name; } set { Set(ref name, value); } }
        /// <summary>Name is written only while this is true.</summary>
        [XmlIgnore] public bool NameSpecified { get { return nameSpecified; } set { Set(ref nameSpecified, value); } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class CorrectionFileListType : EntityBase
    {
        private CorrectionFilePathType[] correctionFilePath;

        [XmlElement("CorrectionFilePath")] public CorrectionFilePathType[] CorrectionFilePath { get { return correctionFilePath; } set { Set(ref correctionFilePath, value); } }
    }

    /// <summary>Path of a correction file (*.ct5) with its calibration factor.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class CorrectionFilePathType : EntityBase
    {
        private double calibrationFactor;
        private string value;

        [XmlAttribute] public double CalibrationFactor { get { return calibrationFactor; } set { Set(ref calibrationFactor, value); } }
        /// <summary>
        /// The field is named value, so this.value picks out the field and the bare value is the
        /// setter's argument.
        /// </summary>
        [XmlText] public string Value { get { return value; } set { Set(ref this.value, value); } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class TransformationType : EntityBase
    {
        private TransformationTypeOffset offset;
        private DoubleMatrix2x2Type matrix;

        public TransformationTypeOffset Offset { get { return offset; } set { Set(ref offset, value); } }
        public DoubleMatrix2x2Type Matrix { get { return matrix; } set { Set(ref matrix, value); } }

        /// <summary>Creates the neutral transformation: no offset and the identity matrix.</summary>
        public static TransformationType CreateNew()
        {
            return new TransformationType { Offset = new TransformationTypeOffset(), Matrix = new DoubleMatrix2x2Type() };
        }

        /// <summary>True when the matrix can be inverted; a missing matrix counts as the identity.</summary>
        public bool HasInverse()
        {
            if (Matrix == null) return true;
            // The determinant is compared with double.Epsilon, the smallest positive double, so a
            // matrix counts as singular only when its determinant is 0 or a subnormal value.
            // Example: T11=2, T12=4, T21=1, T22=2 gives 2*2-4*1 = 0, so the result is false. The
            // identity gives 1, so the result is true.
            return Math.Abs(Matrix.T11 * Matrix.T22 - Matrix.T12 * Matrix.T21) > double.Epsilon;
        }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class TransformationTypeOffset : EntityBase
    {
        private double x;
        private double y;

        [XmlAttribute] public double X { get { return x; } set { Set(ref x, value); } }
        [XmlAttribute] public double Y { get { return y; } set { Set(ref y, value); } }
        /// <summary>
        /// With no setter, XmlSerializer does not write this property, and it always reports mm.
        /// </summary>
        public string Unit { get { return "mm"; } }
    }

    /// <summary>A 2x2 matrix; a new one is the identity.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class DoubleMatrix2x2Type : EntityBase
    {
        /// <summary>
        /// The serializer sets only the attributes that are present, so a file that omits T11 or
        /// T22 keeps the value 1 here.
        /// </summary>
        private double t11 = 1;
        private double t12;
        private double t21;
        private double t22 = 1;

        [XmlAttribute] public double T11 { get { return t11; } set { Set(ref t11, value); } }
        [XmlAttribute] public double T12 { get { return t12; } set { Set(ref t12, value); } }
        [XmlAttribute] public double T21 { get { return t21; } set { Set(ref t21, value); } }
        [XmlAttribute] public double T22 { get { return t22; } set { Set(ref t22, value); } }
    }

    /// <summary>Velocity, acceleration and jerk limits of the scan head.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class ScanHeadDynamicLimitsType : EntityBase
    {
        /// <summary>The scan head presets; Custom stands for values that match no preset.</summary>
        public enum ScanHeadDeviceType { XL, D3X, Custom }

        // Preset limits per device type: velocity (rad/s), acceleration (rad/s^2), jerk (rad/s^3).
        // Plain placeholder values made up for this model, not data of the real scan heads.
        private static readonly double[] xlLimits = { 100, 1000000, 1000000000 };
        private static readonly double[] d3xLimits = { 50, 500000, 500000000 };

        private RadVelocity velocity;
        private RadAcceleration acceleration;
        private RadJerk jerk;

        public RadVelocity Velocity { get { return velocity; } set { Set(ref velocity, value); } }
        public RadAcceleration Acceleration { get { return acceleration; } set { Set(ref acceleration, value); } }
        public RadJerk Jerk { get { return jerk; } set { Set(ref jerk, value); } }

        /// <summary>Writes the preset limits of the given type; Custom leaves the limits unchanged.</summary>
        public void SetDefaults(ScanHeadDeviceType type)
        {
            // The preset is chosen through a conditional chain. XL and D3X select their arrays,
            // and Custom gives null, which returns at once and leaves the current limits
            // untouched.
            var limits = type == ScanHeadDeviceType.XL ? xlLimits : type == ScanHeadDeviceType.D3X ? d3xLimits : null;
            if (limits == null) return;
            // Three new objects replace the old ones instead of being edited in place.
            Velocity = new RadVelocity { Value = limits[0] };
            Acceleration = new RadAcceleration { Value = limits[1] };
            Jerk = new RadJerk { Value = limits[2] };
        }

        /// <summary>Returns the preset whose limits equal the current ones, otherwise Custom.</summary>
        public ScanHeadDeviceType DetermineType()
        {
            // Example: after SetDefaults(D3X), the XL check fails on velocity 50 versus 100 and
            // the D3X check matches. If the velocity is then edited to 60, neither matches and the
            // result is Custom.
            if (Matches(xlLimits)) return ScanHeadDeviceType.XL;
            if (Matches(d3xLimits)) return ScanHeadDeviceType.D3X;
            return ScanHeadDeviceType.Custom;
        }

        private bool Matches(double[] limits)
        {
            // The comparison uses exact double equality. Any missing limit makes it fail, so a
            // null Velocity always gives Custom.
            return Velocity != null && Acceleration != null && Jerk != null
                && Velocity.Value == limits[0] && Acceleration.Value == limits[1] && Jerk.Value == limits[2];
        }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class ScanHeadCalculationDynamicsType : EntityBase
    {
        private ScanHeadDynamicsType markDynamics;
        private ScanHeadDynamicsType jumpDynamics;

        public ScanHeadDynamicsType MarkDynamics { get { return markDynamics; } set { Set(ref markDynamics, value); } }
        public ScanHeadDynamicsType JumpDynamics { get { return jumpDynamics; } set { Set(ref jumpDynamics, value); } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class ScanHeadDynamicsType : EntityBase
    {
        /// <summary>
        /// The calculation dynamics hold only acceleration and jerk; unlike the limits type, they
        /// have no velocity.
        /// </summary>
        private RadAcceleration acceleration;
        private RadJerk jerk;

        public RadAcceleration Acceleration { get { return acceleration; } set { Set(ref acceleration, value); } }
        public RadJerk Jerk { get { return jerk; } set { Set(ref jerk, value); } }
    }
}
