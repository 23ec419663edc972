/// <summary>
/// Execution state: Executing while a job runs, Finished after the last started job ended, Stopped
/// after slsc_ctrl_stop. The values are passed to the native library as int and must match its numbering.
/// </summary>
public enum slsc_ExecState {
  Idle = 0,
  Executing = 1,
  Finished = 2,
  Stopped = 3
}
