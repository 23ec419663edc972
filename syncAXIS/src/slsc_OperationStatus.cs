/// <summary>
/// Whether the instance holds the stage (slsc_cfg_acquire_stage / slsc_cfg_release_stage). The values are passed to the native library as int and must match its numbering.
/// </summary>
public enum slsc_OperationStatus {
  Ready = 0,
  StageAcquired = 1
}
