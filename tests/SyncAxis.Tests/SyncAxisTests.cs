/*
 * Drives the syncAXIS wrapper over the native library through whole call sequences: create an
 * instance from a temporary config file, call setters and getters or build list jobs, then run
 * them. Every call returns a uint code, with 0 meaning success. Instances are uint handles that
 * each test deletes at the end, and failures are stored per handle and read back by error count
 * and index. Callbacks are delegates handed to native code, so tests keep them reachable with
 * GC.KeepAlive until execution has finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace SyncAxis.Tests
{
    /// <summary>
    /// Runs the wrapper (syncAXIS.cs) against the native stand-in. One class, so the tests never run
    /// in parallel against the native library's shared state.
    /// </summary>
    public class SyncAxisTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file; xUnit builds a new class instance per test, so
        /// each test gets its own file, which Dispose deletes afterwards.
        /// </summary>
        private readonly string configFile = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(configFile);
        }

        private uint Initialize()
        {
            uint handle;
            // Initialising from the still-empty temp file is expected to return 0.
            Assert.Equal(0u, syncAXIS.slsc_cfg_initialize_from_file(out handle, configFile));
            return handle;
        }

        private static void LastError(uint handle, out ulong code, out string message)
        {
            uint count;
            Assert.Equal(0u, syncAXIS.slsc_ctrl_get_error_count(handle, out count));
            // Errors are indexed from 0, so count - 1 is the latest; callers use this only after a
            // failing call, so count is at least 1.
            Assert.Equal(0u, syncAXIS.slsc_ctrl_get_error(handle, count - 1, out code, out message));
        }

        [Fact]
        public void InstanceLifecycle()
        {
            uint handle = Initialize();
            // A non-default mode is set so that the copy and the reinitialised instance can be
            // told apart from the default ScanDevice.
            Assert.Equal(0u, syncAXIS.slsc_cfg_set_mode(handle, slsc_OperationMode.ScanDeviceAndStage));

            uint copy;
            slsc_OperationMode mode;
            // A copy gets its own handle and takes over the source's mode.
            Assert.Equal(0u, syncAXIS.slsc_cfg_initialize_copy(out copy, handle));
            Assert.NotEqual(handle, copy);
            Assert.Equal(0u, syncAXIS.slsc_cfg_get_mode(copy, out mode));
            Assert.Equal(slsc_OperationMode.ScanDeviceAndStage, mode);

            // Reinitialising resets the instance to the default mode ScanDevice.
            Assert.Equal(0u, syncAXIS.slsc_cfg_reinitialize(handle));
            Assert.Equal(0u, syncAXIS.slsc_cfg_get_mode(handle, out mode));
            Assert.Equal(slsc_OperationMode.ScanDevice, mode);

            Assert.Equal(0u, syncAXIS.slsc_cfg_delete(copy));
            // After delete the copy's handle is unknown, so calls on it return a nonzero code.
            Assert.NotEqual(0u, syncAXIS.slsc_cfg_get_mode(copy, out mode));
            Assert.Equal(0u, syncAXIS.slsc_cfg_delete(handle));
        }

        [Fact]
        public void SetAndGetLimitsAndDynamics()
        {
            uint handle = Initialize();
            double[] min = new double[2], max = new double[2];
            double a, b, c, d;
            // Min and max each hold two values, and the getter fills caller-allocated arrays of
            // the same length.
            Assert.Equal(0u, syncAXIS.slsc_cfg_set_field_limits_stage(handle, slsc_Stage.Stage2, new double[] { -5, -6 }, new double[] { 7, 8 }));
            Assert.Equal(0u, syncAXIS.slsc_cfg_get_field_limits_stage(handle, slsc_Stage.Stage2, min, max));
            Assert.Equal(new double[] { -5, -6, 7, 8 }, new double[] { min[0], min[1], max[0], max[1] });

            // Scan-device limits take three values, stage calculation dynamics three per stage,
            // and the jump and mark dynamics two each.
            Assert.Equal(0u, syncAXIS.slsc_cfg_set_dynamic_limits_scan_device(handle, 1, 2, 3));
            Assert.Equal(0u, syncAXIS.slsc_cfg_get_dynamic_limits_scan_device(handle, out a, out b, out c));
            Assert.Equal(new double[] { 1, 2, 3 }, new double[] { a, b, c });
            Assert.Equal(0u, syncAXIS.slsc_cfg_set_calculation_dynamics_stage(handle, slsc_Stage.Stage2, 4, 5, 6));
            Assert.Equal(0u, syncAXIS.slsc_cfg_get_calculation_dynamics_stage(handle, slsc_Stage.Stage2, out a, out b, out c));
            Assert.Equal(new double[] { 4, 5, 6 }, new double[] { a, b, c });
            Assert.Equal(0u, syncAXIS.slsc_cfg_set_calculation_dynamics_jump_scan_device(handle, 7, 8));
            Assert.Equal(0u, syncAXIS.slsc_cfg_set_calculation_dynamics_mark_scan_device(handle, 9, 10));
            Assert.Equal(0u, syncAXIS.slsc_cfg_get_calculation_dynamics_jump_scan_device(handle, out a, out b));
            Assert.Equal(0u, syncAXIS.slsc_cfg_get_calculation_dynamics_mark_scan_device(handle, out c, out d));
            Assert.Equal(new double[] { 7, 8, 9, 10 }, new double[] { a, b, c, d });

            slsc_DynamicMonitoringLevel level;
            slsc_DynamicViolationReaction reaction;
            // Stage and scan-device monitoring levels are separate: setting the stage to High
            // leaves the scan device at Off.
            Assert.Equal(0u, syncAXIS.slsc_cfg_set_stage_dynamic_monitoring_level(handle, slsc_DynamicMonitoringLevel.High));
            Assert.Equal(0u, syncAXIS.slsc_cfg_get_stage_dynamic_monitoring_level(handle, out level));
            Assert.Equal(slsc_DynamicMonitoringLevel.High, level);
            Assert.Equal(0u, syncAXIS.slsc_cfg_get_scan_device_dynamic_monitoring_level(handle, out level));
            Assert.Equal(slsc_DynamicMonitoringLevel.Off, level);
            Assert.Equal(0u, syncAXIS.slsc_cfg_set_dynamic_violation_reaction(handle, slsc_DynamicViolationReaction.Stop));
            Assert.Equal(0u, syncAXIS.slsc_cfg_get_dynamic_violation_reaction(handle, out reaction));
            Assert.Equal(slsc_DynamicViolationReaction.Stop, reaction);

            // The trajectory config read from one instance and handed to another carries its speeds.
            uint other = Initialize();
            Assert.Equal(0u, syncAXIS.slsc_cfg_set_jump_speed(handle, 4));
            // The trajectory config is disposable; the using frees it once it has been handed to
            // the other instance.
            using (slsc_TrajectoryConfig config = syncAXIS.slsc_cfg_get_trajectory_config(handle))
            {
                Assert.Equal(0u, syncAXIS.slsc_cfg_set_trajectory_config(other, config));
            }
            double jumpTime;
            // The jump from (0, 0) to (3, 4) covers distance 5, and at the copied jump speed 4 it
            // takes 5 / 4 = 1.25, compared to 9 decimal places.
            Assert.Equal(0u, syncAXIS.slsc_cfg_get_jump_time(other, new double[] { 0, 0 }, null, null, new double[] { 3, 4 }, null, null, 0, out jumpTime));
            Assert.Equal(1.25, jumpTime, 9);

            syncAXIS.slsc_cfg_delete(other);
            syncAXIS.slsc_cfg_delete(handle);
        }

        [Fact]
        public void JobOfListCommandsCallsItsCallbacks()
        {
            uint handle = Initialize();
            List<string> calls = new List<string>();
            // The start callback queries the execution state from inside the callback, which
            // records that a job is Executing when it starts.
            JobCallback started = new JobCallback(job =>
            {
                slsc_ExecState s;
                syncAXIS.slsc_ctrl_get_exec_state(handle, out s);
                calls.Add("start " + job + " " + s);
            });
            ExecTimeCallback finished = new ExecTimeCallback((job, time) => calls.Add("finished " + job + " " + time));
            ListHandlingCallback listed = new ListHandlingCallback(job => calls.Add("listed " + job));
            Assert.Equal(0u, syncAXIS.slsc_cfg_register_callback_job_start_planned(handle, started));
            Assert.Equal(0u, syncAXIS.slsc_cfg_register_callback_job_finished_executing(handle, finished));
            // The expected order shows that in WholeJob mode the listed callback fires for both
            // jobs before either starts executing.
            Assert.Equal(0u, syncAXIS.slsc_cfg_set_list_handling_mode_with_context(handle, slsc_ListHandlingMode.WholeJob, listed));
            Assert.Equal(0u, syncAXIS.slsc_cfg_set_jump_speed(handle, 10));
            Assert.Equal(0u, syncAXIS.slsc_cfg_set_mark_speed(handle, 2));

            uint first, second;
            Assert.Equal(0u, syncAXIS.slsc_list_begin(handle, out first));
            // From the origin the jump covers 5 units at speed 10 (0.5) and the mark covers 4
            // units at speed 2 (2.0), which gives the 2.5 reported for the first job.
            Assert.Equal(0u, syncAXIS.slsc_list_jump_abs(handle, new double[] { 3, 4 }));
            Assert.Equal(0u, syncAXIS.slsc_list_mark_abs(handle, new double[] { 3, 8 }));
            Assert.Equal(0u, syncAXIS.slsc_list_end(handle));
            Assert.Equal(0u, syncAXIS.slsc_list_begin(handle, out second));
            // The second job only waits, so its reported time is the 1.5 wait.
            Assert.Equal(0u, syncAXIS.slsc_list_wait_with_laser_off(handle, 1.5));
            Assert.Equal(0u, syncAXIS.slsc_list_end(handle));
            // Job ids grow in the order the lists are begun.
            Assert.True(second > first);

            // Both jobs run within this call, so every callback has fired before it returns.
            Assert.Equal(0u, syncAXIS.slsc_ctrl_start_execution(handle));
            Assert.Equal(new[] { "listed " + first, "listed " + second, "start " + first + " Executing", "finished " + first + " 2.5",
                                 "start " + second + " Executing", "finished " + second + " 1.5" }, calls);

            slsc_ExecState state;
            Assert.Equal(0u, syncAXIS.slsc_ctrl_get_exec_state(handle, out state));
            Assert.Equal(slsc_ExecState.Finished, state);
            // Once the state is Finished, starting again fails, while stop still succeeds and
            // moves the state to Stopped.
            Assert.NotEqual(0u, syncAXIS.slsc_ctrl_start_execution(handle));
            Assert.Equal(0u, syncAXIS.slsc_ctrl_stop(handle));
            Assert.Equal(0u, syncAXIS.slsc_ctrl_get_exec_state(handle, out state));
            Assert.Equal(slsc_ExecState.Stopped, state);
            // The delegates must stay reachable while native code may call them; KeepAlive holds
            // them up to this point.
            GC.KeepAlive(new object[] { started, finished, listed });
            syncAXIS.slsc_cfg_delete(handle);
        }

        [Fact]
        public void ErrorsAreReturnedAndStored()
        {
            uint handle;
            ulong code;
            string message;
            string missing = configFile + ".missing";
            // Initialising from a missing file fails but still yields a handle under which the
            // error is stored, with the file name in its message.
            uint ret = syncAXIS.slsc_cfg_initialize_from_file(out handle, missing);
            Assert.NotEqual(0u, ret);
            LastError(handle, out code, out message);
            Assert.Equal(ret, code);
            Assert.Contains(missing, message);

            // 999 is a handle that was never created; the failure is still recorded and read back
            // under 999.
            ret = syncAXIS.slsc_cfg_set_jump_speed(999, 1);
            Assert.NotEqual(0u, ret);
            LastError(999, out code, out message);
            Assert.Equal(ret, code);
            Assert.Contains("999", message);

            handle = Initialize();
            uint count;
            Assert.Equal(0u, syncAXIS.slsc_ctrl_get_error_count(handle, out count));
            Assert.Equal(0u, count);
            // A mark with no begun list fails and stores exactly one error on a handle that had
            // none.
            ret = syncAXIS.slsc_list_mark_abs(handle, new double[] { 1, 1 });
            Assert.NotEqual(0u, ret);
            Assert.Equal(0u, syncAXIS.slsc_ctrl_get_error_count(handle, out count));
            Assert.Equal(1u, count);
            LastError(handle, out code, out message);
            Assert.Equal(ret, code);
            // Index count is one past the last stored error, so the getter fails.
            Assert.NotEqual(0u, syncAXIS.slsc_ctrl_get_error(handle, count, out code, out message));
            syncAXIS.slsc_cfg_delete(handle);
        }

        [Fact]
        public void ExceptionInCallbackIsRethrownByWrapper()
        {
            uint handle = Initialize(), job;
            // The message carries the job id so the rethrown exception can be matched to this job.
            ExecTimeCallback throwing = new ExecTimeCallback((id, time) => { throw new InvalidOperationException("job " + id); });
            Assert.Equal(0u, syncAXIS.slsc_cfg_register_callback_job_finished_executing(handle, throwing));
            Assert.Equal(0u, syncAXIS.slsc_list_begin(handle, out job));
            Assert.Equal(0u, syncAXIS.slsc_list_end(handle));
            // start_execution does not check for a pending exception; the next wrapper that does rethrows it.
            Assert.Equal(0u, syncAXIS.slsc_ctrl_start_execution(handle));
            // The first wrapper call after execution rethrows the held exception; repeating the
            // same call then returns 0, so the exception is thrown only once.
            InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => syncAXIS.slsc_cfg_register_callback_job_finished_executing(handle, null));
            Assert.Equal("job " + job, e.Message);
            Assert.Equal(0u, syncAXIS.slsc_cfg_register_callback_job_finished_executing(handle, null));
            GC.KeepAlive(throwing);
            syncAXIS.slsc_cfg_delete(handle);
        }
    }
}
