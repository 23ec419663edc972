/// <summary>
/// The scan device a call is about. The values are passed to the native library as int and must match its numbering.
/// </summary>
public enum slsc_ScanDevice {
  ScanDevice1 = 0,
  ScanDevice2 = 1
}
