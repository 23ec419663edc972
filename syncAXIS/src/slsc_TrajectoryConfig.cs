using System;
using System.Runtime.InteropServices;

/// <summary>
/// The trajectory settings of an instance as a native struct: read with slsc_cfg_get_trajectory_config
/// (owned by this object) and handed back, to the same or another instance, with
/// slsc_cfg_set_trajectory_config.
/// </summary>
public class slsc_TrajectoryConfig : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal slsc_TrajectoryConfig(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(slsc_TrajectoryConfig obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~slsc_TrajectoryConfig() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// An owned native struct is freed by the native library, once.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          syncAXISPINVOKE.delete_slsc_TrajectoryConfig(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }
}
