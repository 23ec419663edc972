using System;
using System.Runtime.InteropServices;

/// <summary>
/// Version of the native library, a native struct this object owns when it got it from
/// slsc_cfg_get_sync_axis_version.
/// </summary>
public class VersionInfo : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal VersionInfo(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(VersionInfo obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~VersionInfo() {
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
          syncAXISPINVOKE.delete_VersionInfo(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public uint Major {
    get { return syncAXISPINVOKE.VersionInfo_Major_get(swigCPtr); }
  }

  public uint Minor {
    get { return syncAXISPINVOKE.VersionInfo_Minor_get(swigCPtr); }
  }

  public uint Revision {
    get { return syncAXISPINVOKE.VersionInfo_Revision_get(swigCPtr); }
  }
}
