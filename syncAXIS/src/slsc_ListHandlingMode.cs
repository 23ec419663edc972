/// <summary>
/// How list commands reach the controller: as they come, or once the whole job is listed. The values are passed to the native library as int and must match its numbering.
/// </summary>
public enum slsc_ListHandlingMode {
  Streaming = 0,
  WholeJob = 1
}
