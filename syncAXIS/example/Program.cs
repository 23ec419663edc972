using System;

/// <summary>
/// Starts the controller library: an instance from the configuration file named on the command line,
/// the scanner's dynamic limits set and read back, a job-finished callback, a job with a jump, a mark
/// and an arc, one deliberate mistake and its stored error.
/// </summary>
class Program {
  static int Main(string[] args) {
    if (args.Length != 1) {
      Console.WriteLine("usage: Example <configuration file>");
      return 1;
    }
    uint handle;
    uint ret = syncAXIS.slsc_cfg_initialize_from_file(out handle, args[0]);
    if (ret != 0) {
      PrintLastError(handle, ret);
      return 1;
    }
    using (VersionInfo version = syncAXIS.slsc_cfg_get_sync_axis_version()) {
      Console.WriteLine("Library version {0}.{1}.{2}, handle {3}", version.Major, version.Minor, version.Revision, handle);
    }

    Check(syncAXIS.slsc_cfg_set_dynamic_limits_scan_device(handle, 100.0, 2.0e6, 4.0e9));
    double vel, acc, jerk;
    Check(syncAXIS.slsc_cfg_get_dynamic_limits_scan_device(handle, out vel, out acc, out jerk));
    Console.WriteLine("Scanner dynamic limits: velocity {0}, acceleration {1}, jerk {2}", vel, acc, jerk);

    // The wrapper keeps no reference to the callback: it must stay alive while it is registered.
    uint finishedJob = 0;
    double finishedTime = 0;
    ExecTimeCallback jobFinished = new ExecTimeCallback((jobID, execTime) => { finishedJob = jobID; finishedTime = execTime; });
    Check(syncAXIS.slsc_cfg_register_callback_job_finished_executing(handle, jobFinished));

    uint job;
    Check(syncAXIS.slsc_cfg_set_jump_speed(handle, 2.0));
    Check(syncAXIS.slsc_cfg_set_mark_speed(handle, 0.5));
    Check(syncAXIS.slsc_list_begin(handle, out job));
    Check(syncAXIS.slsc_list_jump_abs(handle, new double[] { 10, 0 }));
    Check(syncAXIS.slsc_list_mark_abs(handle, new double[] { 10, 10 }));
    Check(syncAXIS.slsc_list_arc_abs(handle, new double[] { 15, 15 }, new double[] { 20, 10 }));
    Check(syncAXIS.slsc_list_end(handle));
    Check(syncAXIS.slsc_ctrl_start_execution(handle));
    slsc_ExecState state;
    Check(syncAXIS.slsc_ctrl_get_exec_state(handle, out state));
    Console.WriteLine("Job {0} started, exec state {1}; job-finished callback got job {2} ({3:0.##} s)", job, state, finishedJob, finishedTime);

    // Deliberate mistake: a list command outside a job.
    ret = syncAXIS.slsc_list_mark_abs(handle, new double[] { 0, 0 });
    PrintLastError(handle, ret);

    Check(syncAXIS.slsc_cfg_delete(handle));
    GC.KeepAlive(jobFinished);
    return 0;
  }

  static void Check(uint ret) {
    if (ret != 0) throw new InvalidOperationException("native call returned " + ret);
  }

  static void PrintLastError(uint handle, uint ret) {
    uint count;
    ulong code;
    string message;
    syncAXIS.slsc_ctrl_get_error_count(handle, out count);
    syncAXIS.slsc_ctrl_get_error(handle, count - 1, out code, out message);
    Console.WriteLine("Call returned {0}; last of {1} stored errors: code {2}, {3}", ret, count, code, message);
  }
}
