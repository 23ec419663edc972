/*
 * Exposes the native syncAXIS API to .NET as one static method per native entry point, each
 * forwarding its arguments to the same-named method on syncAXISPINVOKE and handing back the uint
 * status it returns. Enum parameters are cast to int, and wrapper objects (callbacks, trajectory
 * config, multi-channel parameters) are turned into native pointers with getCPtr. A session starts
 * when slsc_cfg_initialize_from_file or slsc_cfg_initialize_copy writes a Handle through its out
 * parameter, and that Handle is then passed to almost every other method; slsc_list_begin and its
 * variants hand out a JobID that the job-characteristic and simulation-filename methods take back.
 * Methods that pass a callback or a multi-channel object, or that return strings, check for a
 * pending managed exception after the native call and throw it.
 */
using System;

/// <summary>
/// The class has no fields, so it keeps no state of its own. Anything that carries over between
/// calls is reached through the Handle argument. The exceptions are slsc_cfg_get_sync_axis_version
/// and slsc_util_reset_pcie, which take no Handle.
/// </summary>
public class syncAXIS {
  /// <summary>
  /// The Mode enum is cast to int because the native entry takes a plain integer. getCPtr unwraps
  /// the callback object into the native pointer it holds. If the native call records a managed
  /// exception, the check on the next line throws it instead of returning ret. The caller then sees
  /// an exception rather than a status code.
  /// </summary>
  public static uint slsc_cfg_set_list_handling_mode_with_context(uint Handle, slsc_ListHandlingMode Mode, ListHandlingCallback internal_CALLBACK) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_list_handling_mode_with_context(Handle, (int)Mode, ListHandlingCallback.getCPtr(internal_CALLBACK));
    // Pending is raised when an exception was recorded during the native call, for example while
    // the native side was calling back into managed code. Retrieve returns that stored exception,
    // and it is rethrown here. Without this check the error would stay recorded and the call would
    // look like it succeeded.
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The registration methods fall into two groups. job_end_planned, job_finished_executing,
  /// job_is_executing and job_progress_planned take an ExecTimeCallback. job_loaded_enough and
  /// job_start_planned take a JobCallback. Passing the wrong callback type fails at compile time,
  /// not in the native layer.
  /// </summary>
  public static uint slsc_cfg_register_callback_job_end_planned(uint Handle, ExecTimeCallback internal_CALLBACK) {
    uint ret = syncAXISPINVOKE.slsc_cfg_register_callback_job_end_planned(Handle, ExecTimeCallback.getCPtr(internal_CALLBACK));
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static uint slsc_cfg_register_callback_job_finished_executing(uint Handle, ExecTimeCallback internal_CALLBACK) {
    uint ret = syncAXISPINVOKE.slsc_cfg_register_callback_job_finished_executing(Handle, ExecTimeCallback.getCPtr(internal_CALLBACK));
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static uint slsc_cfg_register_callback_job_is_executing(uint Handle, ExecTimeCallback internal_CALLBACK) {
    uint ret = syncAXISPINVOKE.slsc_cfg_register_callback_job_is_executing(Handle, ExecTimeCallback.getCPtr(internal_CALLBACK));
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// This method uses JobCallback rather than ExecTimeCallback, so its handler has the JobCallback
  /// shape. The same applies to slsc_cfg_register_callback_job_start_planned below.
  /// </summary>
  public static uint slsc_cfg_register_callback_job_loaded_enough(uint Handle, JobCallback internal_CALLBACK) {
    uint ret = syncAXISPINVOKE.slsc_cfg_register_callback_job_loaded_enough(Handle, JobCallback.getCPtr(internal_CALLBACK));
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static uint slsc_cfg_register_callback_job_progress_planned(uint Handle, ExecTimeCallback internal_CALLBACK) {
    uint ret = syncAXISPINVOKE.slsc_cfg_register_callback_job_progress_planned(Handle, ExecTimeCallback.getCPtr(internal_CALLBACK));
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static uint slsc_cfg_register_callback_job_start_planned(uint Handle, JobCallback internal_CALLBACK) {
    uint ret = syncAXISPINVOKE.slsc_cfg_register_callback_job_start_planned(Handle, JobCallback.getCPtr(internal_CALLBACK));
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The true argument makes the new slsc_TrajectoryConfig the owner of the native object the call
  /// returns. Unlike the status-returning methods, this one has no pending-exception check and no
  /// status code to inspect. It pairs with slsc_cfg_set_trajectory_config, which sends a config
  /// back by pointer, so a caller can read, edit and write back.
  /// </summary>
  public static slsc_TrajectoryConfig slsc_cfg_get_trajectory_config(uint Handle) {
    return new slsc_TrajectoryConfig(syncAXISPINVOKE.slsc_cfg_get_trajectory_config(Handle), true);
  }

  /// <summary>
  /// ErrorNr selects which stored error to read. The code and message come back through the out
  /// parameters, and the message is marshalled into a managed string. slsc_ctrl_get_error_count
  /// supplies how many errors there are to walk through.
  /// </summary>
  public static uint slsc_ctrl_get_error(uint Handle, uint ErrorNr, out ulong ErrorCode, out string ErrorMsg) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_get_error(Handle, ErrorNr, out ErrorCode, out ErrorMsg);
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// ScanDevice is cast to int to select which scan device's simulation file name is returned. The
  /// companion slsc_ctrl_get_syncaxis_simulation_filename takes only the JobID and no device.
  /// </summary>
  public static uint slsc_ctrl_get_simulation_filename(uint Handle, uint JobID, slsc_ScanDevice ScanDevice, out string SimulationFileName) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_get_simulation_filename(Handle, JobID, (int)ScanDevice, out SimulationFileName);
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static uint slsc_ctrl_get_syncaxis_simulation_filename(uint Handle, uint JobID, out string SimulationFileName) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_get_syncaxis_simulation_filename(Handle, JobID, out SimulationFileName);
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The multi_para methods take the same geometry arrays as their single-channel list
  /// counterparts. Instead of a ParaTarget array they take an slsc_MultiParaChannels object, passed
  /// as its native pointer via getCPtr.
  /// </summary>
  public static uint slsc_list_multi_para_mark_abs(uint Handle, double[] Target, slsc_MultiParaChannels MultiParaChannels) {
    uint ret = syncAXISPINVOKE.slsc_list_multi_para_mark_abs(Handle, Target, slsc_MultiParaChannels.getCPtr(MultiParaChannels));
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Mid and Target are separate arrays, the intermediate and end points of the arc, passed
  /// unchanged to the native side.
  /// </summary>
  public static uint slsc_list_multi_para_arc_abs(uint Handle, double[] Mid, double[] Target, slsc_MultiParaChannels MultiParaChannels) {
    uint ret = syncAXISPINVOKE.slsc_list_multi_para_arc_abs(Handle, Mid, Target, slsc_MultiParaChannels.getCPtr(MultiParaChannels));
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Angle is a scalar passed alongside the Center array. The arrays and angle go through without
  /// any checking in this wrapper.
  /// </summary>
  public static uint slsc_list_multi_para_circle_2d_abs(uint Handle, double[] Center, double Angle, slsc_MultiParaChannels MultiParaChannels) {
    uint ret = syncAXISPINVOKE.slsc_list_multi_para_circle_2d_abs(Handle, Center, Angle, slsc_MultiParaChannels.getCPtr(MultiParaChannels));
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// NSwitches is passed separately from LaserSwitches, and this wrapper does not compare it with
  /// LaserSwitches.Length. The caller must keep the count and the array contents consistent.
  /// </summary>
  public static uint slsc_list_multi_para_dashed_mark_abs(uint Handle, double[] Target, uint NSwitches, double[] LaserSwitches, slsc_MultiParaChannels MultiParaChannels) {
    uint ret = syncAXISPINVOKE.slsc_list_multi_para_dashed_mark_abs(Handle, Target, NSwitches, LaserSwitches, slsc_MultiParaChannels.getCPtr(MultiParaChannels));
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// This is the dashed form of the multi-channel arc. It keeps the NSwitches/LaserSwitches pairing
  /// of the dashed mark, so the same rule about matching the count to the array applies.
  /// </summary>
  public static uint slsc_list_multi_para_dashed_arc_abs(uint Handle, double[] Mid, double[] Target, uint NSwitches, double[] LaserSwitches, slsc_MultiParaChannels MultiParaChannels) {
    uint ret = syncAXISPINVOKE.slsc_list_multi_para_dashed_arc_abs(Handle, Mid, Target, NSwitches, LaserSwitches, slsc_MultiParaChannels.getCPtr(MultiParaChannels));
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// This is the dashed form of the multi-channel circle. The arguments are Center, Angle, then the
  /// switch count and array, then the channel object last.
  /// </summary>
  public static uint slsc_list_multi_para_dashed_circle_2d_abs(uint Handle, double[] Center, double Angle, uint NSwitches, double[] LaserSwitches, slsc_MultiParaChannels MultiParaChannels) {
    uint ret = syncAXISPINVOKE.slsc_list_multi_para_dashed_circle_2d_abs(Handle, Center, Angle, NSwitches, LaserSwitches, slsc_MultiParaChannels.getCPtr(MultiParaChannels));
    if (syncAXISPINVOKE.SWIGPendingException.Pending) throw syncAXISPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// This is the only method here that takes no arguments. The returned pointer is wrapped with
  /// ownership set to true, as in slsc_cfg_get_trajectory_config, and there is no pending-exception
  /// check.
  /// </summary>
  public static VersionInfo slsc_cfg_get_sync_axis_version() {
    return new VersionInfo(syncAXISPINVOKE.slsc_cfg_get_sync_axis_version(), true);
  }

  /// <summary>
  /// From this method on, none of the wrappers check for a pending exception. The native status in
  /// ret is returned as is, and the caller decides what a non-zero or failing value means.
  /// </summary>
  public static uint slsc_cfg_acquire_stage(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_cfg_acquire_stage(Handle);
    return ret;
  }

  public static uint slsc_cfg_delete(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_cfg_delete(Handle);
    return ret;
  }

  /// <summary>
  /// The out parameter is typed as the slsc_OperationMode enum and passed straight through. Only
  /// setters such as slsc_cfg_set_mode cast to int on the way in; getters receive the enum type
  /// directly from the P/Invoke layer.
  /// </summary>
  public static uint slsc_cfg_get_mode(uint Handle, out slsc_OperationMode Mode) {
    uint ret = syncAXISPINVOKE.slsc_cfg_get_mode(Handle, out Mode);
    return ret;
  }

  public static uint slsc_cfg_get_operation_status(uint Handle, out slsc_OperationStatus State) {
    uint ret = syncAXISPINVOKE.slsc_cfg_get_operation_status(Handle, out State);
    return ret;
  }

  /// <summary>
  /// Handle is an out parameter written by the native call, so the caller does not supply it.
  /// OriginalHandle is the existing handle being copied from. The new Handle is what the following
  /// calls must use.
  /// </summary>
  public static uint slsc_cfg_initialize_copy(out uint Handle, uint OriginalHandle) {
    uint ret = syncAXISPINVOKE.slsc_cfg_initialize_copy(out Handle, OriginalHandle);
    return ret;
  }

  /// <summary>
  /// This is the other way to obtain a Handle. The XML file name is passed as a string, and the
  /// handle written here is the one the cfg_, ctrl_ and list_ methods expect.
  /// </summary>
  public static uint slsc_cfg_initialize_from_file(out uint Handle, string XmlConfigFileName) {
    uint ret = syncAXISPINVOKE.slsc_cfg_initialize_from_file(out Handle, XmlConfigFileName);
    return ret;
  }

  /// <summary>
  /// slsc_cfg_reinitialize takes only the existing Handle, while slsc_cfg_reinitialize_from_file
  /// also takes a file name. Neither returns a new handle.
  /// </summary>
  public static uint slsc_cfg_reinitialize(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_cfg_reinitialize(Handle);
    return ret;
  }

  public static uint slsc_cfg_reinitialize_from_file(uint Handle, string XmlConfigFileName) {
    uint ret = syncAXISPINVOKE.slsc_cfg_reinitialize_from_file(Handle, XmlConfigFileName);
    return ret;
  }

  public static uint slsc_cfg_release_stage(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_cfg_release_stage(Handle);
    return ret;
  }

  /// <summary>
  /// Stage is an enum cast to int, and CorrectionFileIndex is passed as a raw uint.
  /// slsc_cfg_select_stage_axis below instead takes explicit axis numbers and EtherCAT node IDs.
  /// </summary>
  public static uint slsc_cfg_select_stage(uint Handle, slsc_Stage Stage, uint CorrectionFileIndex) {
    uint ret = syncAXISPINVOKE.slsc_cfg_select_stage(Handle, (int)Stage, CorrectionFileIndex);
    return ret;
  }

  public static uint slsc_cfg_select_stage_axis(uint Handle, uint StageAxisX, uint StageAxisY, uint SlecEtherCATNodeID, uint DriveEtherCATNodeID, uint CorrectionFileIndex) {
    uint ret = syncAXISPINVOKE.slsc_cfg_select_stage_axis(Handle, StageAxisX, StageAxisY, SlecEtherCATNodeID, DriveEtherCATNodeID, CorrectionFileIndex);
    return ret;
  }

  /// <summary>
  /// Direction is a plain int rather than an enum, so no cast is applied and its value reaches the
  /// native side unchanged. slsc_list_set_contour_dependent_speed_control_2d takes the same two
  /// arguments.
  /// </summary>
  public static uint slsc_cfg_set_contour_dependent_speed_control_2d(uint Handle, int Direction, double SpotRadius) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_contour_dependent_speed_control_2d(Handle, Direction, SpotRadius);
    return ret;
  }

  public static uint slsc_cfg_set_jump_speed(uint Handle, double JumpSpeed) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_jump_speed(Handle, JumpSpeed);
    return ret;
  }

  public static uint slsc_cfg_set_mark_speed(uint Handle, double MarkSpeed) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_mark_speed(Handle, MarkSpeed);
    return ret;
  }

  public static uint slsc_cfg_set_bandwidth(uint Handle, double FilterBandwidth) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_bandwidth(Handle, FilterBandwidth);
    return ret;
  }

  public static uint slsc_cfg_select_heuristic(uint Handle, uint HeuristicIndex) {
    uint ret = syncAXISPINVOKE.slsc_cfg_select_heuristic(Handle, HeuristicIndex);
    return ret;
  }

  /// <summary>
  /// Matrix and Offset are forwarded without any length check here. slsc_list_set_matrix_and_offset
  /// takes the same pair, and slsc_cfg_set_part_displacement adds a ScanDevice selector in front.
  /// </summary>
  public static uint slsc_cfg_set_matrix_and_offset(uint Handle, double[] Matrix, double[] Offset) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_matrix_and_offset(Handle, Matrix, Offset);
    return ret;
  }

  public static uint slsc_cfg_set_mode(uint Handle, slsc_OperationMode Mode) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_mode(Handle, (int)Mode);
    return ret;
  }

  public static uint slsc_cfg_set_part_displacement(uint Handle, slsc_ScanDevice ScanDevice, double[] Matrix, double[] Offset) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_part_displacement(Handle, (int)ScanDevice, Matrix, Offset);
    return ret;
  }

  /// <summary>
  /// This takes a single rotation Angle plus an Offset array instead of a full matrix. The
  /// list-side slsc_list_set_rot_and_offset_2d has the same signature.
  /// </summary>
  public static uint slsc_cfg_set_rot_and_offset_2d(uint Handle, double Angle, double[] Offset) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_rot_and_offset_2d(Handle, Angle, Offset);
    return ret;
  }

  public static uint slsc_cfg_set_trajectory_config(uint Handle, slsc_TrajectoryConfig TrajConfig) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_trajectory_config(Handle, slsc_TrajectoryConfig.getCPtr(TrajConfig));
    return ret;
  }

  /// <summary>
  /// The set and get pairs for field limits share one shape: two arrays, min and max, with no out
  /// keyword. Any values the native side returns arrive in arrays that the caller allocates and
  /// sizes.
  /// </summary>
  public static uint slsc_cfg_set_field_limits_scan_device(uint Handle, double[] FieldLimitsMin, double[] FieldLimitsMax) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_field_limits_scan_device(Handle, FieldLimitsMin, FieldLimitsMax);
    return ret;
  }

  public static uint slsc_cfg_get_field_limits_scan_device(uint Handle, double[] FieldLimitsMin, double[] FieldLimitsMax) {
    uint ret = syncAXISPINVOKE.slsc_cfg_get_field_limits_scan_device(Handle, FieldLimitsMin, FieldLimitsMax);
    return ret;
  }

  /// <summary>
  /// The stage variants add a Stage enum, cast to int, ahead of the min and max arrays. The
  /// scan-device variants have no selector.
  /// </summary>
  public static uint slsc_cfg_set_field_limits_stage(uint Handle, slsc_Stage Stage, double[] FieldLimitsMin, double[] FieldLimitsMax) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_field_limits_stage(Handle, (int)Stage, FieldLimitsMin, FieldLimitsMax);
    return ret;
  }

  public static uint slsc_cfg_get_field_limits_stage(uint Handle, slsc_Stage Stage, double[] FieldLimitsMin, double[] FieldLimitsMax) {
    uint ret = syncAXISPINVOKE.slsc_cfg_get_field_limits_stage(Handle, (int)Stage, FieldLimitsMin, FieldLimitsMax);
    return ret;
  }

  /// <summary>
  /// Dynamic limits are angular velocity, acceleration and jerk, while the calculation-dynamics
  /// methods below take only acceleration and jerk, separately for jump and mark. For stages, both
  /// kinds take velocity, acceleration and jerk plus a Stage selector.
  /// </summary>
  public static uint slsc_cfg_set_dynamic_limits_scan_device(uint Handle, double AngularVel, double AngularAcc, double AngularJerk) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_dynamic_limits_scan_device(Handle, AngularVel, AngularAcc, AngularJerk);
    return ret;
  }

  public static uint slsc_cfg_get_dynamic_limits_scan_device(uint Handle, out double AngularVel, out double AngularAcc, out double AngularJerk) {
    uint ret = syncAXISPINVOKE.slsc_cfg_get_dynamic_limits_scan_device(Handle, out AngularVel, out AngularAcc, out AngularJerk);
    return ret;
  }

  /// <summary>
  /// Both values come back through out doubles. The setters below take the same pair by value, and
  /// slsc_list_set_calculation_dynamics_* take the same arguments from the list side.
  /// </summary>
  public static uint slsc_cfg_get_calculation_dynamics_jump_scan_device(uint Handle, out double JumpAngularAcc, out double JumpAngularJerk) {
    uint ret = syncAXISPINVOKE.slsc_cfg_get_calculation_dynamics_jump_scan_device(Handle, out JumpAngularAcc, out JumpAngularJerk);
    return ret;
  }

  public static uint slsc_cfg_get_calculation_dynamics_mark_scan_device(uint Handle, out double MarkAngularAcc, out double MarkAngularJerk) {
    uint ret = syncAXISPINVOKE.slsc_cfg_get_calculation_dynamics_mark_scan_device(Handle, out MarkAngularAcc, out MarkAngularJerk);
    return ret;
  }

  public static uint slsc_cfg_set_calculation_dynamics_jump_scan_device(uint Handle, double JumpAngularAcc, double JumpAngularJerk) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_calculation_dynamics_jump_scan_device(Handle, JumpAngularAcc, JumpAngularJerk);
    return ret;
  }

  public static uint slsc_cfg_set_calculation_dynamics_mark_scan_device(uint Handle, double MarkAngularAcc, double MarkAngularJerk) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_calculation_dynamics_mark_scan_device(Handle, MarkAngularAcc, MarkAngularJerk);
    return ret;
  }

  /// <summary>
  /// Stage is cast to int. StageVel, StageAcc and StageJerk are passed by value here and returned
  /// through out parameters by slsc_cfg_get_dynamic_limits_stage.
  /// </summary>
  public static uint slsc_cfg_set_dynamic_limits_stage(uint Handle, slsc_Stage Stage, double StageVel, double StageAcc, double StageJerk) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_dynamic_limits_stage(Handle, (int)Stage, StageVel, StageAcc, StageJerk);
    return ret;
  }

  public static uint slsc_cfg_get_dynamic_limits_stage(uint Handle, slsc_Stage Stage, out double StageVel, out double StageAcc, out double StageJerk) {
    uint ret = syncAXISPINVOKE.slsc_cfg_get_dynamic_limits_stage(Handle, (int)Stage, out StageVel, out StageAcc, out StageJerk);
    return ret;
  }

  public static uint slsc_cfg_set_calculation_dynamics_stage(uint Handle, slsc_Stage Stage, double StageVel, double StageAcc, double StageJerk) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_calculation_dynamics_stage(Handle, (int)Stage, StageVel, StageAcc, StageJerk);
    return ret;
  }

  public static uint slsc_cfg_get_calculation_dynamics_stage(uint Handle, slsc_Stage Stage, out double StageVel, out double StageAcc, out double StageJerk) {
    uint ret = syncAXISPINVOKE.slsc_cfg_get_calculation_dynamics_stage(Handle, (int)Stage, out StageVel, out StageAcc, out StageJerk);
    return ret;
  }

  /// <summary>
  /// The setter casts the enum to int, while the getter below passes its out enum straight to the
  /// P/Invoke method without a cast.
  /// </summary>
  public static uint slsc_cfg_set_dynamic_violation_reaction(uint Handle, slsc_DynamicViolationReaction DynamicViolationReaction) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_dynamic_violation_reaction(Handle, (int)DynamicViolationReaction);
    return ret;
  }

  public static uint slsc_cfg_get_dynamic_violation_reaction(uint Handle, out slsc_DynamicViolationReaction DynamicViolationReaction) {
    uint ret = syncAXISPINVOKE.slsc_cfg_get_dynamic_violation_reaction(Handle, out DynamicViolationReaction);
    return ret;
  }

  /// <summary>
  /// The scan device and the stage each have their own set and get methods for monitoring level,
  /// but both use the same slsc_DynamicMonitoringLevel enum. Neither takes a Stage selector.
  /// </summary>
  public static uint slsc_cfg_set_scan_device_dynamic_monitoring_level(uint Handle, slsc_DynamicMonitoringLevel DynamicMonitoringLevel) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_scan_device_dynamic_monitoring_level(Handle, (int)DynamicMonitoringLevel);
    return ret;
  }

  public static uint slsc_cfg_get_scan_device_dynamic_monitoring_level(uint Handle, out slsc_DynamicMonitoringLevel DynamicMonitoringLevel) {
    uint ret = syncAXISPINVOKE.slsc_cfg_get_scan_device_dynamic_monitoring_level(Handle, out DynamicMonitoringLevel);
    return ret;
  }

  public static uint slsc_cfg_set_stage_dynamic_monitoring_level(uint Handle, slsc_DynamicMonitoringLevel DynamicMonitoringLevel) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_stage_dynamic_monitoring_level(Handle, (int)DynamicMonitoringLevel);
    return ret;
  }

  public static uint slsc_cfg_get_stage_dynamic_monitoring_level(uint Handle, out slsc_DynamicMonitoringLevel DynamicMonitoringLevel) {
    uint ret = syncAXISPINVOKE.slsc_cfg_get_stage_dynamic_monitoring_level(Handle, out DynamicMonitoringLevel);
    return ret;
  }

  /// <summary>
  /// SStart, VStart and AStart describe the start state and SEnd, VEnd and AEnd the end state, as
  /// six separate arrays with no length checks here. MinimalJumpTime is passed by value, and the
  /// computed time comes back in JumpTime.
  /// </summary>
  public static uint slsc_cfg_get_jump_time(uint Handle, double[] SStart, double[] VStart, double[] AStart, double[] SEnd, double[] VEnd, double[] AEnd, double MinimalJumpTime, out double JumpTime) {
    uint ret = syncAXISPINVOKE.slsc_cfg_get_jump_time(Handle, SStart, VStart, AStart, SEnd, VEnd, AEnd, MinimalJumpTime, out JumpTime);
    return ret;
  }

  /// <summary>
  /// SimulationSetting is cast to int on set and read back as the enum through the getter's out
  /// parameter.
  /// </summary>
  public static uint slsc_cfg_set_simulation_setting(uint Handle, slsc_SimulationSetting SimulationSetting) {
    uint ret = syncAXISPINVOKE.slsc_cfg_set_simulation_setting(Handle, (int)SimulationSetting);
    return ret;
  }

  public static uint slsc_cfg_get_simulation_setting(uint Handle, out slsc_SimulationSetting SimulationSetting) {
    uint ret = syncAXISPINVOKE.slsc_cfg_get_simulation_setting(Handle, out SimulationSetting);
    return ret;
  }

  /// <summary>
  /// The ctrl_ methods take the Handle and at most a few values. Several of them
  /// (set_free_variable, set_laser_pulses, write_analog_x, write_digital_out,
  /// write_digital_out_mask) have list_ counterparts that take an extra TimeDelay argument.
  /// </summary>
  public static uint slsc_ctrl_disable_laser(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_disable_laser(Handle);
    return ret;
  }

  public static uint slsc_ctrl_enable_laser(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_enable_laser(Handle);
    return ret;
  }

  public static uint slsc_ctrl_follow(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_follow(Handle);
    return ret;
  }

  /// <summary>
  /// The count returned here bounds the ErrorNr values a caller walks through when reading errors
  /// with slsc_ctrl_get_error.
  /// </summary>
  public static uint slsc_ctrl_get_error_count(uint Handle, out uint ErrorCount) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_get_error_count(Handle, out ErrorCount);
    return ret;
  }

  public static uint slsc_ctrl_get_exec_state(uint Handle, out slsc_ExecState State) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_get_exec_state(Handle, out State);
    return ret;
  }

  /// <summary>
  /// Number selects which free variable is read. slsc_ctrl_set_free_variable writes one
  /// immediately, and slsc_list_set_free_variable adds a TimeDelay.
  /// </summary>
  public static uint slsc_ctrl_get_free_variable(uint Handle, uint Number, out uint Value) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_get_free_variable(Handle, Number, out Value);
    return ret;
  }

  /// <summary>
  /// Key is an enum cast to int that picks which characteristic of the job given by JobID is
  /// returned as a double.
  /// </summary>
  public static uint slsc_ctrl_get_job_characteristic(uint Handle, uint JobID, slsc_JobCharacteristic Key, out double Value) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_get_job_characteristic(Handle, JobID, (int)Key, out Value);
    return ret;
  }

  /// <summary>
  /// ScanDevice and Type are both cast to int. The position is returned through the caller-supplied
  /// Position array, not an out parameter, so the caller must allocate it.
  /// </summary>
  public static uint slsc_ctrl_get_scan_device_position(uint Handle, slsc_ScanDevice ScanDevice, slsc_PositionType Type, double[] Position) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_get_scan_device_position(Handle, (int)ScanDevice, (int)Type, Position);
    return ret;
  }

  public static uint slsc_ctrl_get_stage_position(uint Handle, slsc_PositionType Type, double[] Position) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_get_stage_position(Handle, (int)Type, Position);
    return ret;
  }

  /// <summary>
  /// AxisIndex is a raw uint and Signal an enum cast to int. The reading comes back as a double
  /// through Value.
  /// </summary>
  public static uint slsc_ctrl_get_value(uint Handle, uint AxisIndex, slsc_MeasurementSignal Signal, out double Value) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_get_value(Handle, AxisIndex, (int)Signal, out Value);
    return ret;
  }

  /// <summary>
  /// Flag comes back as a managed bool through an out parameter.
  /// </summary>
  public static uint slsc_ctrl_is_list_input_buffer_full(uint Handle, out bool Flag) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_is_list_input_buffer_full(Handle, out Flag);
    return ret;
  }

  public static uint slsc_ctrl_laser_signal_off(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_laser_signal_off(Handle);
    return ret;
  }

  public static uint slsc_ctrl_laser_signal_on(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_laser_signal_on(Handle);
    return ret;
  }

  public static uint slsc_ctrl_move_scanner_abs(uint Handle, double[] Position) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_move_scanner_abs(Handle, Position);
    return ret;
  }

  /// <summary>
  /// Besides the target Position array, this takes Speed and Timeout by value.
  /// slsc_ctrl_move_scanner_abs takes only a position.
  /// </summary>
  public static uint slsc_ctrl_move_stage_abs(uint Handle, double[] Position, double Speed, double Timeout) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_move_stage_abs(Handle, Position, Speed, Timeout);
    return ret;
  }

  public static uint slsc_ctrl_refresh_correction_file(uint Handle, uint CorrectionFileIndex) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_refresh_correction_file(Handle, CorrectionFileIndex);
    return ret;
  }

  /// <summary>
  /// slsc_ctrl_select_correction_file and slsc_ctrl_refresh_correction_file both take a
  /// CorrectionFileIndex. The index is also accepted by the stage-selection methods in the cfg_
  /// group.
  /// </summary>
  public static uint slsc_ctrl_select_correction_file(uint Handle, uint CorrectionFileIndex) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_select_correction_file(Handle, CorrectionFileIndex);
    return ret;
  }

  public static uint slsc_ctrl_set_free_variable(uint Handle, uint Number, uint Value) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_set_free_variable(Handle, Number, Value);
    return ret;
  }

  /// <summary>
  /// HalfPeriod and PulseLength are forwarded as given. The list-side slsc_list_set_laser_pulses
  /// adds a TimeDelay after them.
  /// </summary>
  public static uint slsc_ctrl_set_laser_pulses(uint Handle, double HalfPeriod, double PulseLength) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_set_laser_pulses(Handle, HalfPeriod, PulseLength);
    return ret;
  }

  public static uint slsc_ctrl_start_execution(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_start_execution(Handle);
    return ret;
  }

  public static uint slsc_ctrl_stop(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_stop(Handle);
    return ret;
  }

  /// <summary>
  /// This is a separate native entry from slsc_ctrl_stop. Both take only the Handle and return the
  /// native status.
  /// </summary>
  public static uint slsc_ctrl_stop_controlled(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_stop_controlled(Handle);
    return ret;
  }

  public static uint slsc_ctrl_unfollow(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_unfollow(Handle);
    return ret;
  }

  public static uint slsc_ctrl_write_analog_x(uint Handle, slsc_AnalogOutput Channel, double Value) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_write_analog_x(Handle, (int)Channel, Value);
    return ret;
  }

  /// <summary>
  /// Value is a 16-bit ushort. The mask variant below takes a second ushort Mask alongside it, and
  /// both are passed unchanged.
  /// </summary>
  public static uint slsc_ctrl_write_digital_out(uint Handle, ushort Value) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_write_digital_out(Handle, Value);
    return ret;
  }

  public static uint slsc_ctrl_write_digital_out_mask(uint Handle, ushort Value, ushort Mask) {
    uint ret = syncAXISPINVOKE.slsc_ctrl_write_digital_out_mask(Handle, Value, Mask);
    return ret;
  }

  /// <summary>
  /// There are four ways to open a list, each writing a JobID through its out parameter. Plain
  /// begin takes nothing more, begin_absolute takes a StartPosition array, begin_module takes a
  /// StartPosition and a module file name, and begin_relative takes nothing more. slsc_list_end
  /// takes only the Handle.
  /// </summary>
  public static uint slsc_list_begin(uint Handle, out uint JobID) {
    uint ret = syncAXISPINVOKE.slsc_list_begin(Handle, out JobID);
    return ret;
  }

  public static uint slsc_list_begin_absolute(uint Handle, out uint JobID, double[] StartPosition) {
    uint ret = syncAXISPINVOKE.slsc_list_begin_absolute(Handle, out JobID, StartPosition);
    return ret;
  }

  public static uint slsc_list_begin_module(uint Handle, out uint JobID, double[] StartPosition, string ModuleFileName) {
    uint ret = syncAXISPINVOKE.slsc_list_begin_module(Handle, out JobID, StartPosition, ModuleFileName);
    return ret;
  }

  public static uint slsc_list_begin_relative(uint Handle, out uint JobID) {
    uint ret = syncAXISPINVOKE.slsc_list_begin_relative(Handle, out JobID);
    return ret;
  }

  public static uint slsc_list_end(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_list_end(Handle);
    return ret;
  }

  public static uint slsc_list_jump_abs(uint Handle, double[] Target) {
    uint ret = syncAXISPINVOKE.slsc_list_jump_abs(Handle, Target);
    return ret;
  }

  /// <summary>
  /// This adds MinimalJumpTime to slsc_list_jump_abs, placed after Target. The para_ version below
  /// inserts it before ParaTarget.
  /// </summary>
  public static uint slsc_list_jump_abs_min_time(uint Handle, double[] Target, double MinimalJumpTime) {
    uint ret = syncAXISPINVOKE.slsc_list_jump_abs_min_time(Handle, Target, MinimalJumpTime);
    return ret;
  }

  /// <summary>
  /// The para_ variants of jump, mark, arc and circle take the same arguments as their plain forms
  /// plus a trailing ParaTarget array.
  /// </summary>
  public static uint slsc_list_para_jump_abs(uint Handle, double[] Target, double[] ParaTarget) {
    uint ret = syncAXISPINVOKE.slsc_list_para_jump_abs(Handle, Target, ParaTarget);
    return ret;
  }

  public static uint slsc_list_para_jump_abs_min_time(uint Handle, double[] Target, double MinimalJumpTime, double[] ParaTarget) {
    uint ret = syncAXISPINVOKE.slsc_list_para_jump_abs_min_time(Handle, Target, MinimalJumpTime, ParaTarget);
    return ret;
  }

  public static uint slsc_list_mark_abs(uint Handle, double[] Target) {
    uint ret = syncAXISPINVOKE.slsc_list_mark_abs(Handle, Target);
    return ret;
  }

  public static uint slsc_list_para_mark_abs(uint Handle, double[] Target, double[] ParaTarget) {
    uint ret = syncAXISPINVOKE.slsc_list_para_mark_abs(Handle, Target, ParaTarget);
    return ret;
  }

  public static uint slsc_list_arc_abs(uint Handle, double[] Mid, double[] Target) {
    uint ret = syncAXISPINVOKE.slsc_list_arc_abs(Handle, Mid, Target);
    return ret;
  }

  public static uint slsc_list_para_arc_abs(uint Handle, double[] Mid, double[] Target, double[] ParaTarget) {
    uint ret = syncAXISPINVOKE.slsc_list_para_arc_abs(Handle, Mid, Target, ParaTarget);
    return ret;
  }

  public static uint slsc_list_circle_2d_abs(uint Handle, double[] Center, double Angle) {
    uint ret = syncAXISPINVOKE.slsc_list_circle_2d_abs(Handle, Center, Angle);
    return ret;
  }

  public static uint slsc_list_para_circle_2d_abs(uint Handle, double[] Center, double Angle, double[] ParaTarget) {
    uint ret = syncAXISPINVOKE.slsc_list_para_circle_2d_abs(Handle, Center, Angle, ParaTarget);
    return ret;
  }

  /// <summary>
  /// In the single-channel dashed commands, NSwitches sits directly before LaserSwitches, and this
  /// wrapper does not check it against the array length. The para_ dashed forms keep that order and
  /// append ParaTarget.
  /// </summary>
  public static uint slsc_list_dashed_mark_abs(uint Handle, double[] Target, uint NSwitches, double[] LaserSwitches) {
    uint ret = syncAXISPINVOKE.slsc_list_dashed_mark_abs(Handle, Target, NSwitches, LaserSwitches);
    return ret;
  }

  public static uint slsc_list_para_dashed_mark_abs(uint Handle, double[] Target, uint NSwitches, double[] LaserSwitches, double[] ParaTarget) {
    uint ret = syncAXISPINVOKE.slsc_list_para_dashed_mark_abs(Handle, Target, NSwitches, LaserSwitches, ParaTarget);
    return ret;
  }

  public static uint slsc_list_dashed_arc_abs(uint Handle, double[] Mid, double[] Target, uint NSwitches, double[] LaserSwitches) {
    uint ret = syncAXISPINVOKE.slsc_list_dashed_arc_abs(Handle, Mid, Target, NSwitches, LaserSwitches);
    return ret;
  }

  public static uint slsc_list_para_dashed_arc_abs(uint Handle, double[] Mid, double[] Target, uint NSwitches, double[] LaserSwitches, double[] ParaTarget) {
    uint ret = syncAXISPINVOKE.slsc_list_para_dashed_arc_abs(Handle, Mid, Target, NSwitches, LaserSwitches, ParaTarget);
    return ret;
  }

  public static uint slsc_list_dashed_circle_2d_abs(uint Handle, double[] Center, double Angle, uint NSwitches, double[] LaserSwitches) {
    uint ret = syncAXISPINVOKE.slsc_list_dashed_circle_2d_abs(Handle, Center, Angle, NSwitches, LaserSwitches);
    return ret;
  }

  public static uint slsc_list_para_dashed_circle_2d_abs(uint Handle, double[] Center, double Angle, uint NSwitches, double[] LaserSwitches, double[] ParaTarget) {
    uint ret = syncAXISPINVOKE.slsc_list_para_dashed_circle_2d_abs(Handle, Center, Angle, NSwitches, LaserSwitches, ParaTarget);
    return ret;
  }

  /// <summary>
  /// slsc_list_para_enable takes a ParaTargetDefault array, while slsc_list_para_disable takes only
  /// the Handle.
  /// </summary>
  public static uint slsc_list_para_disable(uint Handle) {
    uint ret = syncAXISPINVOKE.slsc_list_para_disable(Handle);
    return ret;
  }

  public static uint slsc_list_para_enable(uint Handle, double[] ParaTargetDefault) {
    uint ret = syncAXISPINVOKE.slsc_list_para_enable(Handle, ParaTargetDefault);
    return ret;
  }

  /// <summary>
  /// Both playback methods take a module file name as a string. One is the para_ form and the other
  /// the plain form.
  /// </summary>
  public static uint slsc_list_para_playback_module(uint Handle, string ModuleFileName) {
    uint ret = syncAXISPINVOKE.slsc_list_para_playback_module(Handle, ModuleFileName);
    return ret;
  }

  public static uint slsc_list_playback_module(uint Handle, string ModuleFileName) {
    uint ret = syncAXISPINVOKE.slsc_list_playback_module(Handle, ModuleFileName);
    return ret;
  }

  public static uint slsc_list_set_approx_blend_limit(uint Handle, double ApproxBlendLimit) {
    uint ret = syncAXISPINVOKE.slsc_list_set_approx_blend_limit(Handle, ApproxBlendLimit);
    return ret;
  }

  public static uint slsc_list_set_contour_dependent_speed_control_2d(uint Handle, int Direction, double SpotRadius) {
    uint ret = syncAXISPINVOKE.slsc_list_set_contour_dependent_speed_control_2d(Handle, Direction, SpotRadius);
    return ret;
  }

  /// <summary>
  /// TimeDelay comes last, after Number and Value. The same trailing TimeDelay appears on the
  /// list-side laser pulses, analog and digital write methods.
  /// </summary>
  public static uint slsc_list_set_free_variable(uint Handle, uint Number, uint Value, double TimeDelay) {
    uint ret = syncAXISPINVOKE.slsc_list_set_free_variable(Handle, Number, Value, TimeDelay);
    return ret;
  }

  public static uint slsc_list_set_jump_speed(uint Handle, double JumpSpeed) {
    uint ret = syncAXISPINVOKE.slsc_list_set_jump_speed(Handle, JumpSpeed);
    return ret;
  }

  public static uint slsc_list_set_laser_on_move(uint Handle, double PathLength) {
    uint ret = syncAXISPINVOKE.slsc_list_set_laser_on_move(Handle, PathLength);
    return ret;
  }

  public static uint slsc_list_set_laser_pulses(uint Handle, double HalfPeriod, double PulseLength, double TimeDelay) {
    uint ret = syncAXISPINVOKE.slsc_list_set_laser_pulses(Handle, HalfPeriod, PulseLength, TimeDelay);
    return ret;
  }

  public static uint slsc_list_set_mark_speed(uint Handle, double MarkSpeed) {
    uint ret = syncAXISPINVOKE.slsc_list_set_mark_speed(Handle, MarkSpeed);
    return ret;
  }

  public static uint slsc_list_set_min_mark_speed(uint Handle, double MinimalMarkSpeed) {
    uint ret = syncAXISPINVOKE.slsc_list_set_min_mark_speed(Handle, MinimalMarkSpeed);
    return ret;
  }

  public static uint slsc_list_set_calculation_dynamics_jump_scan_device(uint Handle, double JumpAngularAcc, double JumpAngularJerk) {
    uint ret = syncAXISPINVOKE.slsc_list_set_calculation_dynamics_jump_scan_device(Handle, JumpAngularAcc, JumpAngularJerk);
    return ret;
  }

  public static uint slsc_list_set_calculation_dynamics_mark_scan_device(uint Handle, double MarkAngularAcc, double MarkAngularJerk) {
    uint ret = syncAXISPINVOKE.slsc_list_set_calculation_dynamics_mark_scan_device(Handle, MarkAngularAcc, MarkAngularJerk);
    return ret;
  }

  public static uint slsc_list_set_matrix_and_offset(uint Handle, double[] Matrix, double[] Offset) {
    uint ret = syncAXISPINVOKE.slsc_list_set_matrix_and_offset(Handle, Matrix, Offset);
    return ret;
  }

  public static uint slsc_list_set_rot_and_offset_2d(uint Handle, double Angle, double[] Offset) {
    uint ret = syncAXISPINVOKE.slsc_list_set_rot_and_offset_2d(Handle, Angle, Offset);
    return ret;
  }

  /// <summary>
  /// This suppress method and the unsuppress method below take only a TimeDelay besides the Handle.
  /// </summary>
  public static uint slsc_list_suppress_spotdistance_control(uint Handle, double TimeDelay) {
    uint ret = syncAXISPINVOKE.slsc_list_suppress_spotdistance_control(Handle, TimeDelay);
    return ret;
  }

  public static uint slsc_list_unsuppress_spotdistance_control(uint Handle, double TimeDelay) {
    uint ret = syncAXISPINVOKE.slsc_list_unsuppress_spotdistance_control(Handle, TimeDelay);
    return ret;
  }

  /// <summary>
  /// Time is the single argument of both wait commands. One is named for laser off and the other
  /// for laser on.
  /// </summary>
  public static uint slsc_list_wait_with_laser_off(uint Handle, double Time) {
    uint ret = syncAXISPINVOKE.slsc_list_wait_with_laser_off(Handle, Time);
    return ret;
  }

  public static uint slsc_list_wait_with_laser_on(uint Handle, double Time) {
    uint ret = syncAXISPINVOKE.slsc_list_wait_with_laser_on(Handle, Time);
    return ret;
  }

  public static uint slsc_list_write_analog_x(uint Handle, slsc_AnalogOutput Channel, double Value, double TimeDelay) {
    uint ret = syncAXISPINVOKE.slsc_list_write_analog_x(Handle, (int)Channel, Value, TimeDelay);
    return ret;
  }

  public static uint slsc_list_write_digital_out(uint Handle, ushort Value, double TimeDelay) {
    uint ret = syncAXISPINVOKE.slsc_list_write_digital_out(Handle, Value, TimeDelay);
    return ret;
  }

  /// <summary>
  /// Value and Mask are ushort and TimeDelay is a double. This matches
  /// slsc_ctrl_write_digital_out_mask with the extra delay.
  /// </summary>
  public static uint slsc_list_write_digital_out_mask(uint Handle, ushort Value, ushort Mask, double TimeDelay) {
    uint ret = syncAXISPINVOKE.slsc_list_write_digital_out_mask(Handle, Value, Mask, TimeDelay);
    return ret;
  }

  /// <summary>
  /// This takes no Handle, only a path string, and can be called without first obtaining a session
  /// handle.
  /// </summary>
  public static uint slsc_util_reset_pcie(string PathToProgramFile) {
    uint ret = syncAXISPINVOKE.slsc_util_reset_pcie(PathToProgramFile);
    return ret;
  }

}
