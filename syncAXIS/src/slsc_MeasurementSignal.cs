/// <summary>
/// The signal slsc_ctrl_get_value reads for an axis. The values are passed to the native library as int and must match its numbering.
/// </summary>
public enum slsc_MeasurementSignal {
  Position = 0,
  Velocity = 1
}
