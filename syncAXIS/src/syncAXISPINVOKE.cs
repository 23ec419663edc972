/*
 * Declares the C functions of the syncAXIS library that the wrapper calls as static extern
 * methods, and keeps a per-thread slot for an exception raised during a native call. Instances are
 * addressed by the uint Handle that slsc_cfg_initialize_from_file and slsc_cfg_initialize_copy
 * write out, and most calls pass it first. Most functions return a uint and deliver their results
 * through out parameters or caller arrays. The version and trajectory-config getters instead
 * return raw struct pointers, which VersionInfo and slsc_TrajectoryConfig wrap, and the delete_
 * and VersionInfo_*_get entries serve those two classes. No CallingConvention or CharSet is set,
 * so the platform default convention and default string marshalling apply.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The native entry points behind syncAXIS, one per call the wrapper makes, in the form it passes
/// them: enums go in as int and come out as the enum, structs and callbacks as the HandleRef of
/// their getCPtr, strings are marshalled by the runtime. The library is found as libsyncAXIS.so /
/// syncAXIS.dll next to the assembly.
/// </summary>
class syncAXISPINVOKE {
  /// <summary>
  /// Holds an exception raised during a native call (for example inside a callback, which must not
  /// unwind through native frames) until the wrapper rethrows it after the call returns.
  /// </summary>
  public class SWIGPendingException {
    /// <summary>
    /// Each thread has its own copy of this field, so an exception stored during a native call on
    /// one thread is seen and rethrown only on that thread. A [ThreadStatic] field gets no
    /// initializer per thread, so it starts as null on every thread.
    /// </summary>
    [ThreadStatic]
    private static Exception pendingException;

    /// <summary>
    /// Lets the wrapper ask after a native call returns whether something was stored, without
    /// clearing it.
    /// </summary>
    public static bool Pending {
      get { return pendingException != null; }
    }

    /// <summary>
    /// Only the first exception of a call is kept; later ones would hide where it went wrong.
    /// </summary>
    public static void Set(Exception e) {
      if (pendingException == null) pendingException = e;
    }

    /// <summary>
    /// Reads and clears the slot in one step, so the next native call on this thread starts with
    /// nothing pending. A second Retrieve with no Set in between returns null.
    /// </summary>
    public static Exception Retrieve() {
      Exception e = pendingException;
      pendingException = null;
      return e;
    }
  }

  /// <summary>
  /// Mode is an slsc_ListHandlingMode cast to int. The HandleRef comes from the callback object's
  /// getCPtr, and it keeps that managed object reachable only for the duration of this call.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_list_handling_mode_with_context(uint Handle, int Mode, HandleRef internal_CALLBACK);

  /// <summary>
  /// The six register_callback_* entries share this shape: the instance handle plus a callback
  /// pointer. As with every HandleRef parameter here, the owner is kept from being finalized only
  /// until the call returns.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_register_callback_job_end_planned(uint Handle, HandleRef internal_CALLBACK);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_register_callback_job_finished_executing(uint Handle, HandleRef internal_CALLBACK);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_register_callback_job_is_executing(uint Handle, HandleRef internal_CALLBACK);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_register_callback_job_loaded_enough(uint Handle, HandleRef internal_CALLBACK);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_register_callback_job_progress_planned(uint Handle, HandleRef internal_CALLBACK);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_register_callback_job_start_planned(uint Handle, HandleRef internal_CALLBACK);

  /// <summary>
  /// Returns a raw struct pointer rather than a uint. Wrapped as an owning slsc_TrajectoryConfig,
  /// the pointer is released through delete_slsc_TrajectoryConfig once, by that object's Dispose or
  /// finalizer.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern IntPtr slsc_cfg_get_trajectory_config(uint Handle);

  /// <summary>
  /// For an out string, the runtime reads the returned char* as a null-terminated string, copies it
  /// into a managed string and frees the native buffer. The native side therefore has to hand back
  /// memory the marshaller can release. ErrorCode is 64-bit, unlike the other integer outputs here.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_get_error(uint Handle, uint ErrorNr, out ulong ErrorCode, out string ErrorMsg);

  /// <summary>
  /// JobID is the value one of the slsc_list_begin* calls wrote out, and ScanDevice is an
  /// slsc_ScanDevice cast to int. The file name is marshalled the same way as ErrorMsg above.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_get_simulation_filename(uint Handle, uint JobID, int ScanDevice, out string SimulationFileName);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_get_syncaxis_simulation_filename(uint Handle, uint JobID, out string SimulationFileName);

  /// <summary>
  /// A double[] is blittable, so it is pinned and passed as a pointer to its first element with no
  /// length. The native side reads as many elements as it expects, and the caller must supply at
  /// least that many. A null slsc_MultiParaChannels becomes IntPtr.Zero through its getCPtr.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_list_multi_para_mark_abs(uint Handle, double[] Target, HandleRef MultiParaChannels);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_multi_para_arc_abs(uint Handle, double[] Mid, double[] Target, HandleRef MultiParaChannels);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_multi_para_circle_2d_abs(uint Handle, double[] Center, double Angle, HandleRef MultiParaChannels);

  /// <summary>
  /// NSwitches tells the native side how many entries of LaserSwitches to read. The array length
  /// itself is not passed, so the count and the array have to agree.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_list_multi_para_dashed_mark_abs(uint Handle, double[] Target, uint NSwitches, double[] LaserSwitches, HandleRef MultiParaChannels);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_multi_para_dashed_arc_abs(uint Handle, double[] Mid, double[] Target, uint NSwitches, double[] LaserSwitches, HandleRef MultiParaChannels);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_multi_para_dashed_circle_2d_abs(uint Handle, double[] Center, double Angle, uint NSwitches, double[] LaserSwitches, HandleRef MultiParaChannels);

  /// <summary>
  /// Takes no handle, since the version describes the library rather than an instance. The returned
  /// pointer is wrapped in VersionInfo, whose getters read its fields through the VersionInfo_*_get
  /// entries below.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern IntPtr slsc_cfg_get_sync_axis_version();

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_acquire_stage(uint Handle);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_delete(uint Handle);

  /// <summary>
  /// An out enum is marshalled as its 4-byte int and written without a range check. A number
  /// outside the named members therefore still arrives as an slsc_OperationMode value.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_get_mode(uint Handle, out slsc_OperationMode Mode);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_get_operation_status(uint Handle, out slsc_OperationStatus State);

  /// <summary>
  /// The new instance's handle comes back through the out parameter, not through the return value.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_initialize_copy(out uint Handle, uint OriginalHandle);

  /// <summary>
  /// With no CharSet given, the file name goes as a null-terminated narrow string: ANSI on Windows
  /// and UTF-8 on non-Windows .NET.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_initialize_from_file(out uint Handle, string XmlConfigFileName);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_reinitialize(uint Handle);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_reinitialize_from_file(uint Handle, string XmlConfigFileName);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_release_stage(uint Handle);

  /// <summary>
  /// Stage is an slsc_Stage cast to int. select_stage_axis below instead takes the stage axes and
  /// EtherCAT node IDs as plain numbers.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_select_stage(uint Handle, int Stage, uint CorrectionFileIndex);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_select_stage_axis(uint Handle, uint StageAxisX, uint StageAxisY, uint SlecEtherCATNodeID, uint DriveEtherCATNodeID, uint CorrectionFileIndex);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_contour_dependent_speed_control_2d(uint Handle, int Direction, double SpotRadius);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_jump_speed(uint Handle, double JumpSpeed);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_mark_speed(uint Handle, double MarkSpeed);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_bandwidth(uint Handle, double FilterBandwidth);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_select_heuristic(uint Handle, uint HeuristicIndex);

  /// <summary>
  /// Matrix and Offset travel as bare pointers, so the native side alone fixes how many elements it
  /// reads. The list_ form further down takes the same pair of arrays.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_matrix_and_offset(uint Handle, double[] Matrix, double[] Offset);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_mode(uint Handle, int Mode);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_part_displacement(uint Handle, int ScanDevice, double[] Matrix, double[] Offset);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_rot_and_offset_2d(uint Handle, double Angle, double[] Offset);

  /// <summary>
  /// Passes the pointer from slsc_TrajectoryConfig.getCPtr. A null config arrives as IntPtr.Zero,
  /// and so does an already disposed one, because Dispose resets its handle to zero.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_trajectory_config(uint Handle, HandleRef TrajConfig);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_field_limits_scan_device(uint Handle, double[] FieldLimitsMin, double[] FieldLimitsMax);

  /// <summary>
  /// Results come back through arrays: the native code writes into the pinned caller arrays in
  /// place. They must be allocated to the expected size before the call.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_get_field_limits_scan_device(uint Handle, double[] FieldLimitsMin, double[] FieldLimitsMax);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_field_limits_stage(uint Handle, int Stage, double[] FieldLimitsMin, double[] FieldLimitsMax);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_get_field_limits_stage(uint Handle, int Stage, double[] FieldLimitsMin, double[] FieldLimitsMax);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_dynamic_limits_scan_device(uint Handle, double AngularVel, double AngularAcc, double AngularJerk);

  /// <summary>
  /// The getters return scalar results through out double. The matching set_ entry takes the same
  /// three values by value.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_get_dynamic_limits_scan_device(uint Handle, out double AngularVel, out double AngularAcc, out double AngularJerk);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_get_calculation_dynamics_jump_scan_device(uint Handle, out double JumpAngularAcc, out double JumpAngularJerk);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_get_calculation_dynamics_mark_scan_device(uint Handle, out double MarkAngularAcc, out double MarkAngularJerk);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_calculation_dynamics_jump_scan_device(uint Handle, double JumpAngularAcc, double JumpAngularJerk);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_calculation_dynamics_mark_scan_device(uint Handle, double MarkAngularAcc, double MarkAngularJerk);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_dynamic_limits_stage(uint Handle, int Stage, double StageVel, double StageAcc, double StageJerk);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_get_dynamic_limits_stage(uint Handle, int Stage, out double StageVel, out double StageAcc, out double StageJerk);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_calculation_dynamics_stage(uint Handle, int Stage, double StageVel, double StageAcc, double StageJerk);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_get_calculation_dynamics_stage(uint Handle, int Stage, out double StageVel, out double StageAcc, out double StageJerk);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_dynamic_violation_reaction(uint Handle, int DynamicViolationReaction);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_get_dynamic_violation_reaction(uint Handle, out slsc_DynamicViolationReaction DynamicViolationReaction);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_scan_device_dynamic_monitoring_level(uint Handle, int DynamicMonitoringLevel);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_get_scan_device_dynamic_monitoring_level(uint Handle, out slsc_DynamicMonitoringLevel DynamicMonitoringLevel);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_stage_dynamic_monitoring_level(uint Handle, int DynamicMonitoringLevel);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_get_stage_dynamic_monitoring_level(uint Handle, out slsc_DynamicMonitoringLevel DynamicMonitoringLevel);

  /// <summary>
  /// SStart, VStart, AStart and their End counterparts go in as bare pointers. MinimalJumpTime is
  /// passed by value, and JumpTime is written through the out parameter.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_get_jump_time(uint Handle, double[] SStart, double[] VStart, double[] AStart, double[] SEnd, double[] VEnd, double[] AEnd, double MinimalJumpTime, out double JumpTime);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_set_simulation_setting(uint Handle, int SimulationSetting);

  [DllImport("syncAXIS")]
  public static extern uint slsc_cfg_get_simulation_setting(uint Handle, out slsc_SimulationSetting SimulationSetting);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_disable_laser(uint Handle);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_enable_laser(uint Handle);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_follow(uint Handle);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_get_error_count(uint Handle, out uint ErrorCount);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_get_exec_state(uint Handle, out slsc_ExecState State);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_get_free_variable(uint Handle, uint Number, out uint Value);

  /// <summary>
  /// Key is an slsc_JobCharacteristic cast to int, and the single out double carries whichever
  /// value that key selects.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_get_job_characteristic(uint Handle, uint JobID, int Key, out double Value);

  /// <summary>
  /// Position is filled in place in the caller's array. Type is an slsc_PositionType cast to int.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_get_scan_device_position(uint Handle, int ScanDevice, int Type, double[] Position);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_get_stage_position(uint Handle, int Type, double[] Position);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_get_value(uint Handle, uint AxisIndex, int Signal, out double Value);

  /// <summary>
  /// A bool without MarshalAs is marshalled as a 4-byte Win32 BOOL. The native side writes a 32-bit
  /// int, and any nonzero value reads as true.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_is_list_input_buffer_full(uint Handle, out bool Flag);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_laser_signal_off(uint Handle);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_laser_signal_on(uint Handle);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_move_scanner_abs(uint Handle, double[] Position);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_move_stage_abs(uint Handle, double[] Position, double Speed, double Timeout);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_refresh_correction_file(uint Handle, uint CorrectionFileIndex);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_select_correction_file(uint Handle, uint CorrectionFileIndex);

  /// <summary>
  /// The ctrl_ setters take no delay argument. Their list_ counterparts for free variables, laser
  /// pulses, analog output and digital output each take an extra TimeDelay.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_set_free_variable(uint Handle, uint Number, uint Value);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_set_laser_pulses(uint Handle, double HalfPeriod, double PulseLength);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_start_execution(uint Handle);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_stop(uint Handle);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_stop_controlled(uint Handle);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_unfollow(uint Handle);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_write_analog_x(uint Handle, int Channel, double Value);

  /// <summary>
  /// The ushort carries 16 output bits. In the mask form below, Mask is a second 16-bit value
  /// passed beside Value.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_write_digital_out(uint Handle, ushort Value);

  [DllImport("syncAXIS")]
  public static extern uint slsc_ctrl_write_digital_out_mask(uint Handle, ushort Value, ushort Mask);

  /// <summary>
  /// The JobID written here has the same uint type that slsc_ctrl_get_job_characteristic and both
  /// simulation filename calls take.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_list_begin(uint Handle, out uint JobID);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_begin_absolute(uint Handle, out uint JobID, double[] StartPosition);

  /// <summary>
  /// Combines an in-place start-position array with a module file name, which is marshalled as a
  /// narrow string like the other string parameters.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_list_begin_module(uint Handle, out uint JobID, double[] StartPosition, string ModuleFileName);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_begin_relative(uint Handle, out uint JobID);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_end(uint Handle);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_jump_abs(uint Handle, double[] Target);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_jump_abs_min_time(uint Handle, double[] Target, double MinimalJumpTime);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_para_jump_abs(uint Handle, double[] Target, double[] ParaTarget);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_para_jump_abs_min_time(uint Handle, double[] Target, double MinimalJumpTime, double[] ParaTarget);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_mark_abs(uint Handle, double[] Target);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_para_mark_abs(uint Handle, double[] Target, double[] ParaTarget);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_arc_abs(uint Handle, double[] Mid, double[] Target);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_para_arc_abs(uint Handle, double[] Mid, double[] Target, double[] ParaTarget);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_circle_2d_abs(uint Handle, double[] Center, double Angle);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_para_circle_2d_abs(uint Handle, double[] Center, double Angle, double[] ParaTarget);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_dashed_mark_abs(uint Handle, double[] Target, uint NSwitches, double[] LaserSwitches);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_para_dashed_mark_abs(uint Handle, double[] Target, uint NSwitches, double[] LaserSwitches, double[] ParaTarget);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_dashed_arc_abs(uint Handle, double[] Mid, double[] Target, uint NSwitches, double[] LaserSwitches);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_para_dashed_arc_abs(uint Handle, double[] Mid, double[] Target, uint NSwitches, double[] LaserSwitches, double[] ParaTarget);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_dashed_circle_2d_abs(uint Handle, double[] Center, double Angle, uint NSwitches, double[] LaserSwitches);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_para_dashed_circle_2d_abs(uint Handle, double[] Center, double Angle, uint NSwitches, double[] LaserSwitches, double[] ParaTarget);

  /// <summary>
  /// para_enable takes a default ParaTarget array, and each para_ list command takes its own
  /// ParaTarget as its last argument.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_list_para_disable(uint Handle);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_para_enable(uint Handle, double[] ParaTargetDefault);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_para_playback_module(uint Handle, string ModuleFileName);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_playback_module(uint Handle, string ModuleFileName);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_set_approx_blend_limit(uint Handle, double ApproxBlendLimit);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_set_contour_dependent_speed_control_2d(uint Handle, int Direction, double SpotRadius);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_set_free_variable(uint Handle, uint Number, uint Value, double TimeDelay);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_set_jump_speed(uint Handle, double JumpSpeed);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_set_laser_on_move(uint Handle, double PathLength);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_set_laser_pulses(uint Handle, double HalfPeriod, double PulseLength, double TimeDelay);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_set_mark_speed(uint Handle, double MarkSpeed);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_set_min_mark_speed(uint Handle, double MinimalMarkSpeed);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_set_calculation_dynamics_jump_scan_device(uint Handle, double JumpAngularAcc, double JumpAngularJerk);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_set_calculation_dynamics_mark_scan_device(uint Handle, double MarkAngularAcc, double MarkAngularJerk);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_set_matrix_and_offset(uint Handle, double[] Matrix, double[] Offset);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_set_rot_and_offset_2d(uint Handle, double Angle, double[] Offset);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_suppress_spotdistance_control(uint Handle, double TimeDelay);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_unsuppress_spotdistance_control(uint Handle, double TimeDelay);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_wait_with_laser_off(uint Handle, double Time);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_wait_with_laser_on(uint Handle, double Time);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_write_analog_x(uint Handle, int Channel, double Value, double TimeDelay);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_write_digital_out(uint Handle, ushort Value, double TimeDelay);

  [DllImport("syncAXIS")]
  public static extern uint slsc_list_write_digital_out_mask(uint Handle, ushort Value, ushort Mask, double TimeDelay);

  /// <summary>
  /// Takes no instance handle, only a path string.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint slsc_util_reset_pcie(string PathToProgramFile);

  /// <summary>
  /// Returns nothing. VersionInfo.Dispose calls it only while that object owns the struct, and
  /// clears its ownership flag first, so the struct is freed at most once.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern void delete_VersionInfo(HandleRef Version);

  /// <summary>
  /// Reads one field of the struct behind the VersionInfo handle. A disposed VersionInfo passes
  /// IntPtr.Zero here.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern uint VersionInfo_Major_get(HandleRef Version);

  [DllImport("syncAXIS")]
  public static extern uint VersionInfo_Minor_get(HandleRef Version);

  [DllImport("syncAXIS")]
  public static extern uint VersionInfo_Revision_get(HandleRef Version);

  /// <summary>
  /// Called by slsc_TrajectoryConfig.Dispose under the same owned-once rule as delete_VersionInfo.
  /// </summary>
  [DllImport("syncAXIS")]
  public static extern void delete_slsc_TrajectoryConfig(HandleRef TrajConfig);
}
