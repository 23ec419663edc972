/// <summary>
/// Values slsc_ctrl_get_job_characteristic reads for a job: its time in seconds and its mark and
/// jump path lengths. The values are passed to the native library as int and must match its numbering.
/// </summary>
public enum slsc_JobCharacteristic {
  ExecTime = 0,
  MarkLength = 1,
  JumpLength = 2
}
