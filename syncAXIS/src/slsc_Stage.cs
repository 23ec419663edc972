/// <summary>
/// The stage a call is about; also the index of its limits and dynamics. The values are passed to the native library as int and must match its numbering.
/// </summary>
public enum slsc_Stage {
  Stage1 = 0,
  Stage2 = 1
}
