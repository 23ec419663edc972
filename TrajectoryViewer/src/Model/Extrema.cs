/*
 * Tracks the smallest and largest value of every field across all samples added so far, folding
 * each DataTuple into the Min and Max tuples, the per-head combined lists and the two colour map
 * dictionaries. A single _empty flag lets the first Add take values directly, while later calls
 * compare them. Colour map ranges come from ColorMap.Dictionary: each entry's third to fifth tuple
 * items are passed to QueryY for every head. The head count given to the constructor sizes the
 * per-head lists; Add uses only the heads present in both the extrema and the sample.
 */
using System;
using System.Collections.Generic;
using TrajectoryViewer.ViewModel;

namespace TrajectoryViewer.Model
{
    /// <summary>
    /// Smallest and largest values of the loaded samples: per field in Min and Max, per head for
    /// scanner plus stage in MinCombined and MaxCombined, and per colour map choice.
    /// </summary>
    public class Extrema
    {
        /// <summary>
        /// Holds all four dynamics, fetched once, so Add can loop over position, velocity,
        /// acceleration and jerk.
        /// </summary>
        private static readonly DataDynamicsType[] Dynamics = (DataDynamicsType[])Enum.GetValues(typeof(DataDynamicsType));
        /// <summary>
        /// Set to false only at the end of Add, so every fold within the first Add takes the
        /// sample's value as it is.
        /// </summary>
        private bool _empty = true;

        public Extrema(ZAxisType zAxis, int heads)
        {
            Min = new DataTuple(zAxis, heads);
            Max = new DataTuple(zAxis, heads);
            MinCombined = new List<AxesData>();
            MaxCombined = new List<AxesData>();
            for (int i = 0; i < heads; i++)
            {
                MinCombined.Add(new AxesData());
                MaxCombined.Add(new AxesData());
            }
            MinColorMapValue = new Dictionary<ColorMapChoices, double>();
            MaxColorMapValue = new Dictionary<ColorMapChoices, double>();
        }

        public DataTuple Min { get; }
        public DataTuple Max { get; }
        public List<AxesData> MinCombined { get; }
        public List<AxesData> MaxCombined { get; }
        public Dictionary<ColorMapChoices, double> MinColorMapValue { get; }
        public Dictionary<ColorMapChoices, double> MaxColorMapValue { get; }

        /// <summary>
        /// Folds one sample in; the first sample sets every value. NaN values are skipped.
        /// </summary>
        public void Add(DataTuple data)
        {
            // Axes 0, 1 and 2 map to X, Y and Z through the AxesData indexer.
            for (int axis = 0; axis < 3; axis++)
            {
                foreach (DataDynamicsType dynamics in Dynamics)
                {
                    double stage = data.Stage[axis].Get(dynamics);
                    Fold(Min.Stage[axis], Max.Stage[axis], dynamics, stage);
                    // Bounded by both head counts, so extra heads in a sample are ignored rather
                    // than indexed out of range.
                    for (int head = 0; head < Min.Scanner.Count && head < data.Scanner.Count; head++)
                    {
                        double scanner = data.Scanner[head][axis].Get(dynamics);
                        Fold(Min.Scanner[head][axis], Max.Scanner[head][axis], dynamics, scanner);
                        // Scanner plus stage on the same axis and dynamics, the same sum QueryY
                        // uses for Combined. For example, scanner X 2 and stage X 10 give 12.
                        Fold(MinCombined[head][axis], MaxCombined[head][axis], dynamics, scanner + stage);
                    }
                }
            }
            // JobFunction is a ulong and cannot be NaN, so it is compared directly instead of
            // going through Fold.
            Min.JobFunction = _empty ? data.JobFunction : Math.Min(Min.JobFunction, data.JobFunction);
            Max.JobFunction = _empty ? data.JobFunction : Math.Max(Max.JobFunction, data.JobFunction);
            Min.LaserData.LaserCntlParam1 = Fold(Min.LaserData.LaserCntlParam1, data.LaserData.LaserCntlParam1, -1);
            Max.LaserData.LaserCntlParam1 = Fold(Max.LaserData.LaserCntlParam1, data.LaserData.LaserCntlParam1, 1);
            Min.LaserData.LaserCntlParam2 = Fold(Min.LaserData.LaserCntlParam2, data.LaserData.LaserCntlParam2, -1);
            Max.LaserData.LaserCntlParam2 = Fold(Max.LaserData.LaserCntlParam2, data.LaserData.LaserCntlParam2, 1);
            Min.SpotDistance = Fold(Min.SpotDistance, data.SpotDistance, -1);
            Max.SpotDistance = Fold(Max.SpotDistance, data.SpotDistance, 1);
            Min.Time = Fold(Min.Time, data.Time, -1);
            Max.Time = Fold(Max.Time, data.Time, 1);

            foreach (var choice in ColorMap.Dictionary)
            {
                // Runs at least once, so head 0 is queried even for a sample without scanners. The
                // scanner and combined choices then give NaN and are skipped. Stage choices do not
                // depend on the head and give the same value on every pass.
                for (int head = 0; head < Math.Max(data.Scanner.Count, 1); head++)
                {
                    double value = data.QueryY(choice.Value.Item3, choice.Value.Item4, choice.Value.Item5, head, false);
                    // A choice whose values are all NaN never gets a key, so the dictionaries can
                    // lack a choice.
                    if (double.IsNaN(value))
                    {
                        continue;
                    }
                    double min, max;
                    // These dictionaries ignore _empty: a missing key marks the first value for
                    // that choice.
                    MinColorMapValue[choice.Key] = MinColorMapValue.TryGetValue(choice.Key, out min) ? Math.Min(min, value) : value;
                    MaxColorMapValue[choice.Key] = MaxColorMapValue.TryGetValue(choice.Key, out max) ? Math.Max(max, value) : value;
                }
            }
            _empty = false;
        }

        private void Fold(AxisData min, AxisData max, DataDynamicsType dynamics, double value)
        {
            // Folds one field of one axis, reading and writing it through AxisData's switch on
            // dynamics.
            min.Set(dynamics, Fold(min.Get(dynamics), value, -1));
            max.Set(dynamics, Fold(max.Get(dynamics), value, 1));
        }

        /// <summary>
        /// Sign -1 keeps the smaller, 1 the larger value.
        /// </summary>
        private double Fold(double current, double value, int sign)
        {
            if (double.IsNaN(value))
            {
                return current;
            }
            if (_empty)
            {
                return value;
            }
            // For example, current 3 with value 5 gives 3 for sign -1 and 5 for sign 1.
            return sign < 0 ? Math.Min(current, value) : Math.Max(current, value);
        }
    }
}
