namespace TrajectoryViewer.ViewModel
{
    /// <summary>
    /// The quantity plotted. PathVelocity has entries in the view dictionaries but no radio button.
    /// </summary>
    public enum ViewType { None, Position, Position2D, Velocity, PathVelocity, Acceleration, Jerk };

    public enum AxisType { X, Y, Z, All, Absolute };

    public enum DeviceType { Scanner, Stage, Combined };

    /// <summary>
    /// Stored as its int value in Settings.JumpType, so the values must not change.
    /// </summary>
    public enum JumpType { Show = 0, Hide = 1, Visualize = 2 };

    /// <summary>
    /// The axis a series is plotted against: the primary pair, or the secondary axes of the laser
    /// control parameters 1 and 2.
    /// </summary>
    public enum DataAxis { TimeOrX, Y, SecondaryAxis1, SecondaryAxis2 };
}
