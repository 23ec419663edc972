namespace TrajectoryViewer.Model
{
    /// <summary>
    /// Which device carries the Z axis of a file; None means the records hold no Z value.
    /// </summary>
    public enum ZAxisType { None, Scanner, Stage };

    public enum DataType { Scanner, Stage, Combined };

    /// <summary>
    /// The value a series shows: a component, the xy norm, the job function or a laser control
    /// parameter. NoData still creates a series, with NaN values.
    /// </summary>
    public enum DataXYZType { None, NoData, X, Y, Z, SqrtX2Y2, Job, LaserControlParameter1, LaserControlParameter2 };

    public enum DataDynamicsType { Position, Velocity, Acceleration, Jerk };

    public enum DataTimeOrXType { Time, X };

    public enum DataReductionMode { None, NthLine, DouglasPeucker };

    public enum Level { Error, Warning };

    /// <summary>
    /// The names are filtered by their device part ("Stage", "Scanner", "Combined"), so they must
    /// keep it.
    /// </summary>
    public enum ColorMapChoices
    {
        LimitsBreached,
        JobFunction,
        ZAxisScanner,
        ZAxisStage,
        NormPositionStage,
        NormPositionScanner,
        NormPositionCombined,
        NormVelocityStage,
        NormVelocityScanner,
        NormVelocityCombined,
        NormAccelerationStage,
        NormAccelerationScanner,
        NormAccelerationCombined,
        NormJerkStage,
        NormJerkScanner,
        NormJerkCombined
    };
}
