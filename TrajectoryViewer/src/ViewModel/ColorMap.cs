/*
 * Maps each colour-map choice to a fixed description: a display title, an axis label with its
 * unit, the data source (stage, scanner or combined), the spatial component, and the dynamics
 * quantity to colour by. The table is a public static field, so every caller reads the same shared
 * dictionary instance.
 */
using System;
using System.Collections.Generic;
using TrajectoryViewer.Model;

namespace TrajectoryViewer.ViewModel
{
    /// <summary>
    /// Holds the lookup table only and has no methods, so callers index Dictionary directly with a
    /// ColorMapChoices value.
    /// </summary>
    public static class ColorMap
    {
        /// <summary>
        /// Tuple order is Item1 title, Item2 axis label, Item3 data source, Item4 component, Item5
        /// dynamics quantity. There are sixteen entries, and the indexer throws
        /// KeyNotFoundException for any choice not listed, so use TryGetValue where that can
        /// happen. LimitsBreached and JobFunction have an empty label and still name Acceleration
        /// as their dynamics type. Example: NormVelocityCombined gives "Norm velocity combined", "v
        /// [m/s]", DataType.Combined, DataXYZType.SqrtX2Y2, DataDynamicsType.Velocity.
        /// </summary>
        public static Dictionary<ColorMapChoices, Tuple<string, string, DataType, DataXYZType, DataDynamicsType>> Dictionary =
            new Dictionary<ColorMapChoices, Tuple<string, string, DataType, DataXYZType, DataDynamicsType>>
        {
            {ColorMapChoices.LimitsBreached, Tuple.Create("Limits breached", "", DataType.Combined, DataXYZType.SqrtX2Y2, DataDynamicsType.Acceleration)},
            {ColorMapChoices.JobFunction, Tuple.Create("Job Function", "", DataType.Combined, DataXYZType.Job, DataDynamicsType.Acceleration)},
            {ColorMapChoices.ZAxisScanner, Tuple.Create("Z axis scanner", "z [mm]", DataType.Scanner, DataXYZType.Z, DataDynamicsType.Position)},
            {ColorMapChoices.ZAxisStage, Tuple.Create("Z axis stage", "z [mm]", DataType.Stage, DataXYZType.Z, DataDynamicsType.Position)},
            {ColorMapChoices.NormPositionStage, Tuple.Create("Norm position stage", "x,y [mm]", DataType.Stage, DataXYZType.SqrtX2Y2, DataDynamicsType.Position)},
            {ColorMapChoices.NormPositionScanner, Tuple.Create("Norm position scanner", "x,y [mm]", DataType.Scanner, DataXYZType.SqrtX2Y2, DataDynamicsType.Position)},
            {ColorMapChoices.NormPositionCombined, Tuple.Create("Norm position combined", "x,y [mm]", DataType.Combined, DataXYZType.SqrtX2Y2, DataDynamicsType.Position)},
            {ColorMapChoices.NormVelocityStage, Tuple.Create("Norm velocity stage", "v [m/s]", DataType.Stage, DataXYZType.SqrtX2Y2, DataDynamicsType.Velocity)},
            {ColorMapChoices.NormVelocityScanner, Tuple.Create("Norm velocity scanner", "v [m/s]", DataType.Scanner, DataXYZType.SqrtX2Y2, DataDynamicsType.Velocity)},
            {ColorMapChoices.NormVelocityCombined, Tuple.Create("Norm velocity combined", "v [m/s]", DataType.Combined, DataXYZType.SqrtX2Y2, DataDynamicsType.Velocity)},
            {ColorMapChoices.NormAccelerationStage, Tuple.Create("Norm acceleration stage", "a [m/s²]", DataType.Stage, DataXYZType.SqrtX2Y2, DataDynamicsType.Acceleration)},
            {ColorMapChoices.NormAccelerationScanner, Tuple.Create("Norm acceleration scanner", "a [m/s²]", DataType.Scanner, DataXYZType.SqrtX2Y2, DataDynamicsType.Acceleration)},
            {ColorMapChoices.NormAccelerationCombined, Tuple.Create("Norm acceleration combined", "a [m/s²]", DataType.Combined, DataXYZType.SqrtX2Y2, DataDynamicsType.Acceleration)},
            {ColorMapChoices.NormJerkStage, Tuple.Create("Norm jerk stage", "j [m/s³]", DataType.Stage, DataXYZType.SqrtX2Y2, DataDynamicsType.Jerk)},
            {ColorMapChoices.NormJerkScanner, Tuple.Create("Norm jerk scanner", "j [m/s³]", DataType.Scanner, DataXYZType.SqrtX2Y2, DataDynamicsType.Jerk)},
            {ColorMapChoices.NormJerkCombined, Tuple.Create("Norm jerk combined", "j [m/s³]", DataType.Combined, DataXYZType.SqrtX2Y2, DataDynamicsType.Jerk)},
        };
    }
}
