using System;
using System.Runtime.InteropServices;

/// <summary>
/// Called by the native library with the ID of a job (job loaded enough, job start planned). getCPtr hands the native side a function pointer that
/// calls this object back. The wrapper keeps no reference: the caller keeps the object alive for as
/// long as it is registered.
/// </summary>
public class JobCallback {
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  private delegate void SwigDelegate(uint JobID);

  private readonly Action<uint> callback;
  private readonly SwigDelegate swigDelegate;

  public JobCallback(Action<uint> callback) {
    this.callback = callback;
    swigDelegate = new SwigDelegate(SwigCall);
  }

  internal static HandleRef getCPtr(JobCallback obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : new HandleRef(obj, Marshal.GetFunctionPointerForDelegate(obj.swigDelegate));
  }

  /// <summary>
  /// An exception must not unwind through the native caller: it is stored and the wrapper rethrows it.
  /// </summary>
  private void SwigCall(uint JobID) {
    try {
      callback(JobID);
    } catch (Exception e) {
      syncAXISPINVOKE.SWIGPendingException.Set(e);
    }
  }
}
