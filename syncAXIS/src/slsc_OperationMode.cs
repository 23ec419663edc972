/// <summary>
/// Which axes a job moves. The values are passed to the native library as int and must match its numbering.
/// </summary>
public enum slsc_OperationMode {
  ScanDevice = 0,
  Stage = 1,
  ScanDeviceAndStage = 2
}
