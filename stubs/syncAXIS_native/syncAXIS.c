/*
 * Stand-in for the scan controller's native library, the device driver that syncAXIS/src/syncAXIS.cs
 * (through syncAXISPINVOKE) calls into. The real library drives the hardware and is not part of this
 * repository; this small C library exports the same entry points so that the wrapper, its example and
 * its tests run on any machine. It really keeps state, nothing is hard-wired:
 *  - handles come from slsc_cfg_initialize_from_file (the file must exist; it is not parsed), _copy,
 *    and are reset by _reinitialize and released by slsc_cfg_delete;
 *  - every set call stores its values per handle and the matching get call returns them;
 *  - slsc_list_begin* hands out increasing job IDs; list commands are only accepted inside a job and
 *    add their path length (arcs as two chords) and time (length / current jump or mark speed, waits);
 *  - slsc_list_end closes the job and calls the list handling and "loaded enough" callbacks,
 *    slsc_ctrl_start_execution runs the closed jobs at once (exec state Executing during the job
 *    callbacks, Finished after the last one), slsc_ctrl_stop drops waiting jobs (Stopped);
 *  - an unknown handle, a missing file, a list command outside a job or a bad argument returns a
 *    nonzero code and stores an error (per handle; errors of no valid handle go to a common list)
 *    that slsc_ctrl_get_error_count / slsc_ctrl_get_error read back (the newest 32; older ones give way);
 *  - at most 64 jobs wait for execution: slsc_list_begin refuses another with a nonzero code and an error.
 * Not modelled: hardware I/O (laser, analog/digital outputs, correction files are only accepted),
 * simulation output files, input buffer limits. Enum values match the C# enums in syncAXIS/src.
 */
#include <math.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))
typedef unsigned int u32;
typedef void (*JobCb)(u32 JobID);
typedef void (*TimeCb)(u32 JobID, double ExecTime);

typedef struct { u32 Major, Minor, Revision; } VersionInfo;
typedef struct { double JumpSpeed, MarkSpeed, FilterBandwidth; u32 HeuristicIndex; } TrajectoryConfig;

enum { ERR_HANDLE = 1, ERR_FILE, ERR_NO_JOB, ERR_JOB_OPEN, ERR_ARGUMENT, ERR_UNSUPPORTED };
enum { EXEC_IDLE, EXEC_EXECUTING, EXEC_FINISHED, EXEC_STOPPED };
enum { JOB_OPEN = 1, JOB_CLOSED, JOB_DONE };
enum { STATUS_READY, STATUS_STAGE_ACQUIRED };
#define MAX_INSTANCES 16
#define MAX_JOBS 64
#define MAX_ERRORS 32
#define MAX_VARS 64
#define STAGES 2

typedef struct { u32 id; int state; double time, mark, jump, end[2]; } Job;
typedef struct {
  int used; char file[512];
  int mode, status, stage, reaction, scan_level, stage_level, simulation, list_mode, exec;
  double field_min[2], field_max[2], stage_min[STAGES][2], stage_max[STAGES][2];
  double dyn[3], stage_dyn[STAGES][3], stage_calc[STAGES][3], jump_calc[2], mark_calc[2];
  TrajectoryConfig traj;
  u32 vars[MAX_VARS], next_job, open_job;
  Job jobs[MAX_JOBS];
  double list_pos[2], pos[2], stage_pos[2];
  JobCb list_cb, loaded_cb, start_cb;
  TimeCb end_cb, finished_cb, executing_cb, progress_cb;
  u32 err_count; unsigned long long err_code[MAX_ERRORS]; char err_msg[MAX_ERRORS][256];
} Instance;

/* inst[0] holds the errors of calls with no valid handle; handles are 1 .. MAX_INSTANCES-1 */
static Instance inst[MAX_INSTANCES];

static Instance *lookup(u32 h) { return h > 0 && h < MAX_INSTANCES && inst[h].used ? &inst[h] : NULL; }

static u32 fail(Instance *I, u32 code, const char *fmt, ...) {
  va_list ap;
  if (!I) I = &inst[0];
  if (I->err_count == MAX_ERRORS) { /* full: the oldest error gives way to the newest */
    memmove(I->err_code, I->err_code + 1, sizeof I->err_code - sizeof I->err_code[0]);
    memmove(I->err_msg, I->err_msg + 1, sizeof I->err_msg - sizeof I->err_msg[0]);
    I->err_count--;
  }
  va_start(ap, fmt);
  vsnprintf(I->err_msg[I->err_count], sizeof I->err_msg[0], fmt, ap);
  va_end(ap);
  I->err_code[I->err_count++] = code;
  return code;
}

static int file_exists(const char *f) { FILE *fp = f ? fopen(f, "r") : NULL; if (fp) fclose(fp); return fp != NULL; }

#define GET(h) Instance *I = lookup(h); if (!I) return fail(NULL, ERR_HANDLE, "unknown handle %u", (u32)(h))
#define LIST(h) GET(h); if (!I->open_job) return fail(I, ERR_NO_JOB, "list command outside a job")
#define JOB (&I->jobs[I->open_job % MAX_JOBS])
#define STAGE(s) if ((u32)(s) >= STAGES) return fail(I, ERR_ARGUMENT, "unknown stage %d", (s))
/* entry points whose effect is outside what the stand-in models: checked and accepted */
#define ACCEPT(name, ...) EXPORT u32 name(u32 h, ##__VA_ARGS__) { GET(h); return 0; }
#define ACCEPT_LIST(name, ...) EXPORT u32 name(u32 h, ##__VA_ARGS__) { LIST(h); return 0; }

static void reset(Instance *I, const char *file) {
  char f[sizeof I->file];
  snprintf(f, sizeof f, "%s", file);
  memset(I, 0, sizeof *I);
  I->used = 1;
  memcpy(I->file, f, sizeof f);
}

static double dist(const double *a, const double *b) { return hypot(b[0] - a[0], b[1] - a[1]); }

static void move(Instance *I, const double *target, int mark) {
  double len = dist(I->list_pos, target), speed = mark ? I->traj.MarkSpeed : I->traj.JumpSpeed;
  if (mark) JOB->mark += len; else JOB->jump += len;
  if (speed > 0) JOB->time += len / speed;
  I->list_pos[0] = target[0]; I->list_pos[1] = target[1];
}

static void arc(Instance *I, const double *mid, const double *target) { move(I, mid, 1); move(I, target, 1); }

static void circle(Instance *I, const double *center, double angle) {
  double a = angle * M_PI / 180, dx = I->list_pos[0] - center[0], dy = I->list_pos[1] - center[1];
  double end[2] = { center[0] + dx * cos(a) - dy * sin(a), center[1] + dx * sin(a) + dy * cos(a) };
  double len = hypot(dx, dy) * fabs(a);
  JOB->mark += len;
  if (I->traj.MarkSpeed > 0) JOB->time += len / I->traj.MarkSpeed;
  I->list_pos[0] = end[0]; I->list_pos[1] = end[1];
}

/* ---- instances ---- */
static u32 free_handle(u32 *Handle) {
  for (*Handle = 1; *Handle < MAX_INSTANCES; ++*Handle) if (!inst[*Handle].used) return 0;
  *Handle = 0;
  return fail(NULL, ERR_ARGUMENT, "no free handle");
}

EXPORT u32 slsc_cfg_initialize_from_file(u32 *Handle, const char *File) {
  *Handle = 0;
  if (!file_exists(File)) return fail(NULL, ERR_FILE, "configuration file not found: %s", File ? File : "(null)");
  if (free_handle(Handle)) return ERR_ARGUMENT;
  reset(&inst[*Handle], File);
  return 0;
}

/* the copy keeps the configuration, not the jobs, errors and callbacks of the original */
EXPORT u32 slsc_cfg_initialize_copy(u32 *Handle, u32 Original) {
  Instance *C;
  *Handle = 0;
  GET(Original);
  if (free_handle(Handle)) return ERR_ARGUMENT;
  C = &inst[*Handle];
  memcpy(C, I, sizeof *C);
  C->err_count = 0; C->next_job = C->open_job = 0; C->exec = EXEC_IDLE;
  memset(C->jobs, 0, sizeof C->jobs);
  C->list_cb = C->loaded_cb = C->start_cb = NULL;
  C->end_cb = C->finished_cb = C->executing_cb = C->progress_cb = NULL;
  return 0;
}

EXPORT u32 slsc_cfg_reinitialize_from_file(u32 h, const char *File) {
  GET(h);
  if (!file_exists(File)) return fail(I, ERR_FILE, "configuration file not found: %s", File ? File : "(null)");
  reset(I, File);
  return 0;
}

EXPORT u32 slsc_cfg_reinitialize(u32 h) { GET(h); return slsc_cfg_reinitialize_from_file(h, I->file); }
EXPORT u32 slsc_cfg_delete(u32 h) { GET(h); I->used = 0; return 0; }

EXPORT VersionInfo *slsc_cfg_get_sync_axis_version(void) {
  VersionInfo *v = malloc(sizeof *v);
  v->Major = 1; v->Minor = 0; v->Revision = 0; /* version of this stand-in */
  return v;
}
EXPORT void delete_VersionInfo(VersionInfo *v) { free(v); }
EXPORT u32 VersionInfo_Major_get(VersionInfo *v) { return v->Major; }
EXPORT u32 VersionInfo_Minor_get(VersionInfo *v) { return v->Minor; }
EXPORT u32 VersionInfo_Revision_get(VersionInfo *v) { return v->Revision; }

/* ---- configuration: stored values ---- */
#define SET_GET_INT(set, get, field) \
  EXPORT u32 set(u32 h, int v) { GET(h); I->field = v; return 0; } \
  EXPORT u32 get(u32 h, int *v) { GET(h); *v = I->field; return 0; }
SET_GET_INT(slsc_cfg_set_mode, slsc_cfg_get_mode, mode)
SET_GET_INT(slsc_cfg_set_dynamic_violation_reaction, slsc_cfg_get_dynamic_violation_reaction, reaction)
SET_GET_INT(slsc_cfg_set_scan_device_dynamic_monitoring_level, slsc_cfg_get_scan_device_dynamic_monitoring_level, scan_level)
SET_GET_INT(slsc_cfg_set_stage_dynamic_monitoring_level, slsc_cfg_get_stage_dynamic_monitoring_level, stage_level)
SET_GET_INT(slsc_cfg_set_simulation_setting, slsc_cfg_get_simulation_setting, simulation)

#define SET_GET_2(set, get, f) \
  EXPORT u32 set(u32 h, double a, double b) { GET(h); f[0] = a; f[1] = b; return 0; } \
  EXPORT u32 get(u32 h, double *a, double *b) { GET(h); *a = f[0]; *b = f[1]; return 0; }
SET_GET_2(slsc_cfg_set_calculation_dynamics_jump_scan_device, slsc_cfg_get_calculation_dynamics_jump_scan_device, I->jump_calc)
SET_GET_2(slsc_cfg_set_calculation_dynamics_mark_scan_device, slsc_cfg_get_calculation_dynamics_mark_scan_device, I->mark_calc)

EXPORT u32 slsc_cfg_set_dynamic_limits_scan_device(u32 h, double v, double a, double j) {
  GET(h); I->dyn[0] = v; I->dyn[1] = a; I->dyn[2] = j; return 0;
}
EXPORT u32 slsc_cfg_get_dynamic_limits_scan_device(u32 h, double *v, double *a, double *j) {
  GET(h); *v = I->dyn[0]; *a = I->dyn[1]; *j = I->dyn[2]; return 0;
}

#define SET_GET_STAGE3(set, get, f) \
  EXPORT u32 set(u32 h, int s, double v, double a, double j) { \
    GET(h); STAGE(s); f[s][0] = v; f[s][1] = a; f[s][2] = j; return 0; } \
  EXPORT u32 get(u32 h, int s, double *v, double *a, double *j) { \
    GET(h); STAGE(s); *v = f[s][0]; *a = f[s][1]; *j = f[s][2]; return 0; }
SET_GET_STAGE3(slsc_cfg_set_dynamic_limits_stage, slsc_cfg_get_dynamic_limits_stage, I->stage_dyn)
SET_GET_STAGE3(slsc_cfg_set_calculation_dynamics_stage, slsc_cfg_get_calculation_dynamics_stage, I->stage_calc)

EXPORT u32 slsc_cfg_set_field_limits_scan_device(u32 h, const double *mn, const double *mx) {
  GET(h); memcpy(I->field_min, mn, sizeof I->field_min); memcpy(I->field_max, mx, sizeof I->field_max); return 0;
}
EXPORT u32 slsc_cfg_get_field_limits_scan_device(u32 h, double *mn, double *mx) {
  GET(h); memcpy(mn, I->field_min, sizeof I->field_min); memcpy(mx, I->field_max, sizeof I->field_max); return 0;
}
EXPORT u32 slsc_cfg_set_field_limits_stage(u32 h, int s, const double *mn, const double *mx) {
  GET(h); STAGE(s);
  memcpy(I->stage_min[s], mn, sizeof I->stage_min[s]); memcpy(I->stage_max[s], mx, sizeof I->stage_max[s]); return 0;
}
EXPORT u32 slsc_cfg_get_field_limits_stage(u32 h, int s, double *mn, double *mx) {
  GET(h); STAGE(s);
  memcpy(mn, I->stage_min[s], sizeof I->stage_min[s]); memcpy(mx, I->stage_max[s], sizeof I->stage_max[s]); return 0;
}

EXPORT u32 slsc_cfg_set_jump_speed(u32 h, double v) { GET(h); I->traj.JumpSpeed = v; return 0; }
EXPORT u32 slsc_cfg_set_mark_speed(u32 h, double v) { GET(h); I->traj.MarkSpeed = v; return 0; }
EXPORT u32 slsc_cfg_set_bandwidth(u32 h, double v) { GET(h); I->traj.FilterBandwidth = v; return 0; }
EXPORT u32 slsc_cfg_select_heuristic(u32 h, u32 v) { GET(h); I->traj.HeuristicIndex = v; return 0; }
EXPORT TrajectoryConfig *slsc_cfg_get_trajectory_config(u32 h) {
  Instance *I = lookup(h);
  TrajectoryConfig *t;
  if (!I) { fail(NULL, ERR_HANDLE, "unknown handle %u", h); return NULL; }
  t = malloc(sizeof *t); *t = I->traj;
  return t;
}
EXPORT void delete_slsc_TrajectoryConfig(TrajectoryConfig *t) { free(t); }
EXPORT u32 slsc_cfg_set_trajectory_config(u32 h, const TrajectoryConfig *t) {
  GET(h);
  if (!t) return fail(I, ERR_ARGUMENT, "no trajectory config");
  I->traj = *t;
  return 0;
}

EXPORT u32 slsc_cfg_get_jump_time(u32 h, const double *s0, const double *v0, const double *a0, const double *s1,
                                  const double *v1, const double *a1, double MinimalJumpTime, double *JumpTime) {
  GET(h);
  *JumpTime = I->traj.JumpSpeed > 0 ? dist(s0, s1) / I->traj.JumpSpeed : 0;
  if (*JumpTime < MinimalJumpTime) *JumpTime = MinimalJumpTime;
  return 0;
}

EXPORT u32 slsc_cfg_acquire_stage(u32 h) { GET(h); I->status = STATUS_STAGE_ACQUIRED; return 0; }
EXPORT u32 slsc_cfg_release_stage(u32 h) { GET(h); I->status = STATUS_READY; return 0; }
EXPORT u32 slsc_cfg_get_operation_status(u32 h, int *State) { GET(h); *State = I->status; return 0; }
EXPORT u32 slsc_cfg_select_stage(u32 h, int s, u32 CorrectionFileIndex) { GET(h); STAGE(s); I->stage = s; return 0; }
ACCEPT(slsc_cfg_select_stage_axis, u32 ax, u32 ay, u32 slec, u32 drive, u32 corr)
ACCEPT(slsc_cfg_set_contour_dependent_speed_control_2d, int Direction, double SpotRadius)
ACCEPT(slsc_cfg_set_matrix_and_offset, const double *m, const double *o)
ACCEPT(slsc_cfg_set_part_displacement, int dev, const double *m, const double *o)
ACCEPT(slsc_cfg_set_rot_and_offset_2d, double angle, const double *o)

/* ---- callbacks ---- */
EXPORT u32 slsc_cfg_set_list_handling_mode_with_context(u32 h, int Mode, JobCb cb) {
  GET(h); I->list_mode = Mode; I->list_cb = cb; return 0;
}
#define REGISTER(name, field, type) EXPORT u32 name(u32 h, type cb) { GET(h); I->field = cb; return 0; }
REGISTER(slsc_cfg_register_callback_job_end_planned, end_cb, TimeCb)
REGISTER(slsc_cfg_register_callback_job_finished_executing, finished_cb, TimeCb)
REGISTER(slsc_cfg_register_callback_job_is_executing, executing_cb, TimeCb)
REGISTER(slsc_cfg_register_callback_job_progress_planned, progress_cb, TimeCb)
REGISTER(slsc_cfg_register_callback_job_loaded_enough, loaded_cb, JobCb)
REGISTER(slsc_cfg_register_callback_job_start_planned, start_cb, JobCb)

/* ---- control ---- */
EXPORT u32 slsc_ctrl_get_error_count(u32 h, u32 *Count) {
  Instance *I = lookup(h);
  *Count = (I ? I : &inst[0])->err_count;
  return 0;
}
EXPORT u32 slsc_ctrl_get_error(u32 h, u32 Nr, unsigned long long *Code, char **Msg) {
  Instance *I = lookup(h), *E = I ? I : &inst[0];
  *Code = 0; *Msg = NULL;
  if (Nr >= E->err_count) return fail(I, ERR_ARGUMENT, "no error number %u", Nr);
  *Code = E->err_code[Nr];
  *Msg = strdup(E->err_msg[Nr]);
  return 0;
}
EXPORT u32 slsc_ctrl_get_exec_state(u32 h, int *State) { GET(h); *State = I->exec; return 0; }

EXPORT u32 slsc_ctrl_start_execution(u32 h) {
  u32 id, ran = 0;
  GET(h);
  for (id = 1; id <= I->next_job; id++) {
    Job *j = &I->jobs[id % MAX_JOBS];
    if (j->id != id || j->state != JOB_CLOSED) continue;
    I->exec = EXEC_EXECUTING;
    if (I->start_cb) I->start_cb(id);
    if (I->executing_cb) I->executing_cb(id, j->time);
    if (I->progress_cb) I->progress_cb(id, j->time);
    I->pos[0] = j->end[0]; I->pos[1] = j->end[1];
    j->state = JOB_DONE;
    if (I->end_cb) I->end_cb(id, j->time);
    if (I->finished_cb) I->finished_cb(id, j->time);
    I->exec = EXEC_FINISHED;
    ran++;
  }
  return ran ? 0 : fail(I, ERR_NO_JOB, "no closed job to execute");
}

EXPORT u32 slsc_ctrl_stop(u32 h) {
  int k;
  GET(h);
  for (k = 0; k < MAX_JOBS; k++) if (I->jobs[k].state == JOB_CLOSED) I->jobs[k].state = JOB_DONE;
  I->exec = EXEC_STOPPED;
  return 0;
}
EXPORT u32 slsc_ctrl_stop_controlled(u32 h) { return slsc_ctrl_stop(h); }

EXPORT u32 slsc_ctrl_set_free_variable(u32 h, u32 n, u32 v) {
  GET(h);
  if (n >= MAX_VARS) return fail(I, ERR_ARGUMENT, "unknown free variable %u", n);
  I->vars[n] = v;
  return 0;
}
EXPORT u32 slsc_ctrl_get_free_variable(u32 h, u32 n, u32 *v) {
  GET(h);
  if (n >= MAX_VARS) return fail(I, ERR_ARGUMENT, "unknown free variable %u", n);
  *v = I->vars[n];
  return 0;
}

static Job *find_job(Instance *I, u32 id) { Job *j = &I->jobs[id % MAX_JOBS]; return id && j->id == id ? j : NULL; }

EXPORT u32 slsc_ctrl_get_job_characteristic(u32 h, u32 id, int Key, double *Value) {
  Job *j;
  GET(h);
  if (!(j = find_job(I, id))) return fail(I, ERR_ARGUMENT, "unknown job %u", id);
  switch (Key) {
    case 0: *Value = j->time; return 0;
    case 1: *Value = j->mark; return 0;
    case 2: *Value = j->jump; return 0;
  }
  return fail(I, ERR_ARGUMENT, "unknown job characteristic %d", Key);
}

EXPORT u32 slsc_ctrl_get_simulation_filename(u32 h, u32 id, int dev, char **Name) {
  *Name = NULL;
  GET(h);
  return fail(I, ERR_UNSUPPORTED, "the stand-in writes no simulation files");
}
EXPORT u32 slsc_ctrl_get_syncaxis_simulation_filename(u32 h, u32 id, char **Name) {
  return slsc_ctrl_get_simulation_filename(h, id, 0, Name);
}

EXPORT u32 slsc_ctrl_get_scan_device_position(u32 h, int dev, int Type, double *Position) {
  GET(h);
  if ((u32)dev > 1) return fail(I, ERR_ARGUMENT, "unknown scan device %d", dev);
  Position[0] = I->pos[0]; Position[1] = I->pos[1];
  return 0;
}
EXPORT u32 slsc_ctrl_get_stage_position(u32 h, int Type, double *Position) {
  GET(h); Position[0] = I->stage_pos[0]; Position[1] = I->stage_pos[1]; return 0;
}
/* axes 0, 1: scan device x, y; 2, 3: stage x, y. Signal 0: position, 1: velocity (always at rest) */
EXPORT u32 slsc_ctrl_get_value(u32 h, u32 Axis, int Signal, double *Value) {
  GET(h);
  if (Axis > 3 || (u32)Signal > 1) return fail(I, ERR_ARGUMENT, "unknown axis %u or signal %d", Axis, Signal);
  *Value = Signal ? 0 : Axis < 2 ? I->pos[Axis] : I->stage_pos[Axis - 2];
  return 0;
}
/* a job listed later starts where the scanner was moved to */
EXPORT u32 slsc_ctrl_move_scanner_abs(u32 h, const double *p) {
  GET(h); I->pos[0] = I->list_pos[0] = p[0]; I->pos[1] = I->list_pos[1] = p[1]; return 0;
}
EXPORT u32 slsc_ctrl_move_stage_abs(u32 h, const double *p, double Speed, double Timeout) {
  GET(h); I->stage_pos[0] = p[0]; I->stage_pos[1] = p[1]; return 0;
}
EXPORT u32 slsc_ctrl_is_list_input_buffer_full(u32 h, int *Flag) { GET(h); *Flag = 0; return 0; }
ACCEPT(slsc_ctrl_disable_laser)
ACCEPT(slsc_ctrl_enable_laser)
ACCEPT(slsc_ctrl_follow)
ACCEPT(slsc_ctrl_unfollow)
ACCEPT(slsc_ctrl_laser_signal_off)
ACCEPT(slsc_ctrl_laser_signal_on)
ACCEPT(slsc_ctrl_refresh_correction_file, u32 idx)
ACCEPT(slsc_ctrl_select_correction_file, u32 idx)
ACCEPT(slsc_ctrl_set_laser_pulses, double HalfPeriod, double PulseLength)
ACCEPT(slsc_ctrl_write_analog_x, int Channel, double Value)
ACCEPT(slsc_ctrl_write_digital_out, unsigned short Value)
ACCEPT(slsc_ctrl_write_digital_out_mask, unsigned short Value, unsigned short Mask)

EXPORT u32 slsc_util_reset_pcie(const char *File) {
  return file_exists(File) ? 0 : fail(NULL, ERR_FILE, "program file not found: %s", File ? File : "(null)");
}

/* ---- lists (jobs) ---- */
EXPORT u32 slsc_list_begin(u32 h, u32 *JobID) {
  *JobID = 0;
  GET(h);
  if (I->open_job) return fail(I, ERR_JOB_OPEN, "job %u is still open", I->open_job);
  if (I->jobs[(I->next_job + 1) % MAX_JOBS].state == JOB_CLOSED)
    return fail(I, ERR_ARGUMENT, "no room for job %u: %d jobs are waiting", I->next_job + 1, MAX_JOBS);
  I->open_job = *JobID = ++I->next_job;
  memset(JOB, 0, sizeof *JOB);
  JOB->id = I->open_job; JOB->state = JOB_OPEN;
  return 0;
}
EXPORT u32 slsc_list_begin_absolute(u32 h, u32 *JobID, const double *Start) {
  u32 ret = slsc_list_begin(h, JobID);
  if (!ret) { inst[h].list_pos[0] = Start[0]; inst[h].list_pos[1] = Start[1]; }
  return ret;
}
EXPORT u32 slsc_list_begin_relative(u32 h, u32 *JobID) { return slsc_list_begin(h, JobID); }
EXPORT u32 slsc_list_begin_module(u32 h, u32 *JobID, const double *Start, const char *File) {
  *JobID = 0;
  GET(h);
  if (!file_exists(File)) return fail(I, ERR_FILE, "module file not found: %s", File ? File : "(null)");
  return slsc_list_begin_absolute(h, JobID, Start);
}
EXPORT u32 slsc_list_end(u32 h) {
  u32 id;
  LIST(h);
  id = I->open_job;
  JOB->state = JOB_CLOSED; JOB->end[0] = I->list_pos[0]; JOB->end[1] = I->list_pos[1];
  I->open_job = 0;
  if (I->list_cb) I->list_cb(id);
  if (I->loaded_cb) I->loaded_cb(id);
  return 0;
}

#define JUMP(name, ...) EXPORT u32 name(u32 h, const double *Target, ##__VA_ARGS__) { LIST(h); move(I, Target, 0); return 0; }
#define MARK(name, ...) EXPORT u32 name(u32 h, const double *Target, ##__VA_ARGS__) { LIST(h); move(I, Target, 1); return 0; }
#define ARC(name, ...) EXPORT u32 name(u32 h, const double *Mid, const double *Target, ##__VA_ARGS__) { LIST(h); arc(I, Mid, Target); return 0; }
#define CIRCLE(name, ...) EXPORT u32 name(u32 h, const double *Center, double Angle, ##__VA_ARGS__) { LIST(h); circle(I, Center, Angle); return 0; }
JUMP(slsc_list_jump_abs)
JUMP(slsc_list_para_jump_abs, const double *Para)
MARK(slsc_list_mark_abs)
MARK(slsc_list_para_mark_abs, const double *Para)
MARK(slsc_list_dashed_mark_abs, u32 n, const double *sw)
MARK(slsc_list_para_dashed_mark_abs, u32 n, const double *sw, const double *Para)
MARK(slsc_list_multi_para_mark_abs, const void *ch)
MARK(slsc_list_multi_para_dashed_mark_abs, u32 n, const double *sw, const void *ch)
ARC(slsc_list_arc_abs)
ARC(slsc_list_para_arc_abs, const double *Para)
ARC(slsc_list_dashed_arc_abs, u32 n, const double *sw)
ARC(slsc_list_para_dashed_arc_abs, u32 n, const double *sw, const double *Para)
ARC(slsc_list_multi_para_arc_abs, const void *ch)
ARC(slsc_list_multi_para_dashed_arc_abs, u32 n, const double *sw, const void *ch)
CIRCLE(slsc_list_circle_2d_abs)
CIRCLE(slsc_list_para_circle_2d_abs, const double *Para)
CIRCLE(slsc_list_dashed_circle_2d_abs, u32 n, const double *sw)
CIRCLE(slsc_list_para_dashed_circle_2d_abs, u32 n, const double *sw, const double *Para)
CIRCLE(slsc_list_multi_para_circle_2d_abs, const void *ch)
CIRCLE(slsc_list_multi_para_dashed_circle_2d_abs, u32 n, const double *sw, const void *ch)

static u32 jump_min_time(u32 h, const double *Target, double MinimalJumpTime) {
  double before;
  LIST(h);
  before = JOB->time;
  move(I, Target, 0);
  if (JOB->time - before < MinimalJumpTime) JOB->time = before + MinimalJumpTime;
  return 0;
}
EXPORT u32 slsc_list_jump_abs_min_time(u32 h, const double *Target, double t) { return jump_min_time(h, Target, t); }
EXPORT u32 slsc_list_para_jump_abs_min_time(u32 h, const double *Target, double t, const double *Para) {
  return jump_min_time(h, Target, t);
}

EXPORT u32 slsc_list_wait_with_laser_off(u32 h, double t) { LIST(h); JOB->time += t; return 0; }
EXPORT u32 slsc_list_wait_with_laser_on(u32 h, double t) { LIST(h); JOB->time += t; return 0; }
EXPORT u32 slsc_list_set_jump_speed(u32 h, double v) { LIST(h); I->traj.JumpSpeed = v; return 0; }
EXPORT u32 slsc_list_set_mark_speed(u32 h, double v) { LIST(h); I->traj.MarkSpeed = v; return 0; }
EXPORT u32 slsc_list_set_free_variable(u32 h, u32 n, u32 v, double TimeDelay) {
  LIST(h);
  return slsc_ctrl_set_free_variable(h, n, v);
}
EXPORT u32 slsc_list_set_calculation_dynamics_jump_scan_device(u32 h, double a, double j) {
  LIST(h); I->jump_calc[0] = a; I->jump_calc[1] = j; return 0;
}
EXPORT u32 slsc_list_set_calculation_dynamics_mark_scan_device(u32 h, double a, double j) {
  LIST(h); I->mark_calc[0] = a; I->mark_calc[1] = j; return 0;
}
EXPORT u32 slsc_list_playback_module(u32 h, const char *File) {
  LIST(h);
  return file_exists(File) ? 0 : fail(I, ERR_FILE, "module file not found: %s", File ? File : "(null)");
}
EXPORT u32 slsc_list_para_playback_module(u32 h, const char *File) { return slsc_list_playback_module(h, File); }
ACCEPT_LIST(slsc_list_para_disable)
ACCEPT_LIST(slsc_list_para_enable, const double *ParaTargetDefault)
ACCEPT_LIST(slsc_list_set_approx_blend_limit, double Limit)
ACCEPT_LIST(slsc_list_set_contour_dependent_speed_control_2d, int Direction, double SpotRadius)
ACCEPT_LIST(slsc_list_set_laser_on_move, double PathLength)
ACCEPT_LIST(slsc_list_set_laser_pulses, double HalfPeriod, double PulseLength, double TimeDelay)
ACCEPT_LIST(slsc_list_set_min_mark_speed, double Speed)
ACCEPT_LIST(slsc_list_set_matrix_and_offset, const double *m, const double *o)
ACCEPT_LIST(slsc_list_set_rot_and_offset_2d, double Angle, const double *o)
ACCEPT_LIST(slsc_list_suppress_spotdistance_control, double TimeDelay)
ACCEPT_LIST(slsc_list_unsuppress_spotdistance_control, double TimeDelay)
ACCEPT_LIST(slsc_list_write_analog_x, int Channel, double Value, double TimeDelay)
ACCEPT_LIST(slsc_list_write_digital_out, unsigned short Value, double TimeDelay)
ACCEPT_LIST(slsc_list_write_digital_out_mask, unsigned short Value, unsigned short Mask, double TimeDelay)
