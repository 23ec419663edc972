/// <summary>
/// The analog output a write goes to. The values are passed to the native library as int and must match its numbering.
/// </summary>
public enum slsc_AnalogOutput {
  Analog1 = 0,
  Analog2 = 1
}
