/// <summary>
/// Whether and how trajectories are written to simulation files. The values are passed to the native library as int and must match its numbering.
/// </summary>
public enum slsc_SimulationSetting {
  Off = 0,
  TextFile = 1,
  BinaryFile = 2
}
