/// <summary>
/// Whether a position read is the commanded or the measured one. The values are passed to the native library as int and must match its numbering.
/// </summary>
public enum slsc_PositionType {
  Commanded = 0,
  Actual = 1
}
