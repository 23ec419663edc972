/*
 * Holds the motion decomposition settings as XML entities in the syncAXIS namespace: a filter
 * bandwidth, and a heuristic section whose wrapper holds an array of dynamic reduction functions,
 * each a curve of length and velocity data points. CreateNew builds the default tree. The InitNew,
 * AddOne and DeleteOne methods of HeuristicConfigType edit the function array by building a new
 * array and assigning it through the property setter, never by changing elements in place. None of
 * the three leaves a zero-length array: an empty list is always stored as null.
 */
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Solsalix.SyncAxisConfig.Model.Entities
{
    [XmlType(Namespace = "syncAXIS")]
    public class MotionDecompositionConfigType : EntityBase
    {
        /// <summary>
        /// Null after plain construction; only CreateNew fills it.
        /// </summary>
        private MotionDecompositionConfigTypeFilterBandwidth filterBandwidth;
        // Never null after construction, since the editor reads it without a check.
        private HeuristicConfigType heuristicConfig = new HeuristicConfigType();

        public MotionDecompositionConfigTypeFilterBandwidth FilterBandwidth { get { return filterBandwidth; } set { Set(ref filterBandwidth, value); } }
        public HeuristicConfigType HeuristicConfig { get { return heuristicConfig; } set { Set(ref heuristicConfig, value); } }

        /// <summary>Creates the defaults: a filter bandwidth of 100 Hz (a plain placeholder value) and no dynamic reduction functions.</summary>
        public static MotionDecompositionConfigType CreateNew()
        {
            // InitNew(0) leaves the wrapper present but its function array null, so AddOne can
            // append without creating the wrapper first.
            return new MotionDecompositionConfigType
                {
                    FilterBandwidth = new MotionDecompositionConfigTypeFilterBandwidth { Value = 100 },
                    HeuristicConfig = new HeuristicConfigType().InitNew(0)
                };
        }
    }

    /// <summary>Filter bandwidth in Hz; must be greater than 0.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class MotionDecompositionConfigTypeFilterBandwidth : EntityBase
    {
        private double value;
        /// <summary>
        /// XmlText writes the number as the element's text content. Unit has only a getter, so
        /// XmlSerializer does not write it.
        /// </summary>
        [XmlText] public double Value { get { return value; } set { Set(ref this.value, value); } }
        public string Unit { get { return "Hz"; } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class HeuristicConfigType : EntityBase
    {
        private DynamicReductionFunctionType dynamicReductionFunctions;
        private bool heuristicForJumpsOnly;

        public DynamicReductionFunctionType DynamicReductionFunctions { get { return dynamicReductionFunctions; } set { Set(ref dynamicReductionFunctions, value); } }
        /// <summary>
        /// With DefaultValue(false), XmlSerializer omits the attribute while the flag is false.
        /// </summary>
        [XmlAttribute, DefaultValue(false)] public bool HeuristicForJumpsOnly { get { return heuristicForJumpsOnly; } set { Set(ref heuristicForJumpsOnly, value); } }

        /// <summary>Starts over with the given number of empty reduction functions; 0 leaves the list null.</summary>
        public HeuristicConfigType InitNew(int count)
        {
            // Replaces the whole wrapper, so any existing functions are discarded. A negative
            // count is treated like 0. For example, count 2 gives two new curves, each with a null
            // DataPoint array.
            DynamicReductionFunctions = new DynamicReductionFunctionType
                {
                    DynamicReductionFunction = count > 0
                        ? Enumerable.Range(0, count).Select(x => new CharacteristicCurveLengthVelType()).ToArray()
                        : null
                };
            return this;
        }

        /// <summary>Appends the given reduction function, or an empty one when null.</summary>
        public void AddOne(CharacteristicCurveLengthVelType curve)
        {
            // The wrapper has to exist before its array can be read or assigned.
            if (DynamicReductionFunctions == null) DynamicReductionFunctions = new DynamicReductionFunctionType();
            // A null array is treated as empty, so the first append yields a one-element array.
            var functions = DynamicReductionFunctions.DynamicReductionFunction ?? new CharacteristicCurveLengthVelType[0];
            // Builds a new array one longer and assigns it through the setter. For example, two
            // functions become three, with the new one last. A null argument is replaced by an
            // empty curve, so the array never holds null.
            DynamicReductionFunctions.DynamicReductionFunction = functions.Concat(new[] { curve ?? new CharacteristicCurveLengthVelType() }).ToArray();
        }

        /// <summary>Removes the last reduction function; the list becomes null when it empties.</summary>
        public void DeleteOne()
        {
            // The null-conditional operator lets a missing wrapper end the call quietly instead of
            // throwing.
            var functions = DynamicReductionFunctions?.DynamicReductionFunction;
            if (functions == null || functions.Length == 0) return;
            // Three functions keep the first two; one function becomes null.
            DynamicReductionFunctions.DynamicReductionFunction = functions.Length > 1 ? functions.Take(functions.Length - 1).ToArray() : null;
        }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class DynamicReductionFunctionType : EntityBase
    {
        private CharacteristicCurveLengthVelType[] dynamicReductionFunction;

        /// <summary>
        /// XmlElement on the array writes each curve as a repeated DynamicReductionFunction element
        /// directly inside the wrapper, with no extra array element.
        /// </summary>
        [XmlElement("DynamicReductionFunction")] public CharacteristicCurveLengthVelType[] DynamicReductionFunction { get { return dynamicReductionFunction; } set { Set(ref dynamicReductionFunction, value); } }
    }

    /// <summary>Velocity limit (mm/s) depending on the length (mm) of a segment.</summary>
    [XmlType(Namespace = "syncAXIS")]
    public class CharacteristicCurveLengthVelType : EntityBase
    {
        private DataPointLengthVelType[] dataPoint;

        /// <summary>
        /// Each point is written as a repeated DataPoint element. The array may be null, as it is
        /// for every curve that InitNew or AddOne creates.
        /// </summary>
        [XmlElement("DataPoint")] public DataPointLengthVelType[] DataPoint { get { return dataPoint; } set { Set(ref dataPoint, value); } }
        public string Units { get { return "mm, mm/s"; } }
    }

    [XmlType(Namespace = "syncAXIS")]
    public class DataPointLengthVelType : EntityBase
    {
        private double length;
        private double velocity;

        public DataPointLengthVelType()
        {
        }

        /// <summary>
        /// Writes the fields directly, bypassing the inherited Set that the property setters call.
        /// </summary>
        public DataPointLengthVelType(double length, double velocity)
        {
            this.length = length;
            this.velocity = velocity;
        }

        [XmlAttribute] public double Length { get { return length; } set { Set(ref length, value); } }
        [XmlAttribute] public double Velocity { get { return velocity; } set { Set(ref velocity, value); } }
    }
}
