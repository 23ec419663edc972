/*
 * Provides tolerance-based range checks for doubles, an immutable progress payload, and a mutable
 * bag of file, calibration and motion-limit settings; the three types share no state.
 */
using System;

namespace TrajectoryViewer.Model {

  public static class ExtensionMethods {

    /// <summary>
    /// Widens both bounds by eps, inclusively: with range 0 to 10, 10.0005 passes (≤ 10.001) but
    /// 10.002 fails.
    /// </summary>
    public static bool InRange(this double value, double minimum, double maximum, double eps = 0.001) =>
      value >= minimum - eps && value <= maximum + eps;

    /// <summary>
    /// Strict test on the magnitude against a scaled limit: maximum 100 gives threshold 105, so
    /// -105 is not above but -106 is.
    /// </summary>
    public static bool IsAbsAbove(this double value, double maximum, double factor = 1.05) =>
      Math.Abs(value) > maximum * factor;

  }

  /// <summary>
  /// The percentage is fixed at construction and no range is enforced on it.
  /// </summary>
  public class ProgressChangedEventArgs {
    public double PercentCompleted { get; }
    public ProgressChangedEventArgs (double percentCompleted) {
      this.PercentCompleted = percentCompleted;
    }
  }

  public class XmlParameter {
    public string XmlFileName { get; set; }
    public bool XmlLoaded { get; set; }
    public string CorrectionFileName { get; set; }
    public bool CorrectionFileLoaded { get; set; }
    public string CalibrationFactor { get; set; }
    public bool CalibrationFactorSet { get; set; }
    public double SpotDistance { get; set; }
    public string LaserControlParameter1 { get; set; }
    public string LaserControlParameter2 { get; set; }

    public double MaxStageVelocity { get; set; }
    public double MaxStageAcceleration { get; set; }
    public double MaxStageJerk { get; set; }
    public double MaxScannerVelocity { get; set; }
    public double MaxScannerAcceleration { get; set; }
    public double MaxScannerJerk { get; set; }
    public double XAxisStageMin { get; set; }
    public double XAxisStageMax { get; set; }
    public double YAxisStageMin { get; set; }
    public double YAxisStageMax { get; set; }
    /// <summary>
    /// Scanner limits are arrays, unlike the scalar stage limits; nothing here sizes them, so they
    /// stay null until assigned.
    /// </summary>
    public double[] XAxisScannerMin { get; set; }
    public double[] XAxisScannerMax { get; set; }
    public double[] YAxisScannerMin { get; set; }
    public double[] YAxisScannerMax { get; set; }

  }
}
