using System;
using System.Runtime.InteropServices;

/// <summary>
/// Called by the native library with the ID of a job and its execution time in seconds. getCPtr hands the native side a function pointer that
/// calls this object back. The wrapper keeps no reference: the caller keeps the object alive for as
/// long as it is registered.
/// </summary>
public class ExecTimeCallback {
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  private delegate void SwigDelegate(uint JobID, double ExecTime);

  private readonly Action<uint, double> callback;
  private readonly SwigDelegate swigDelegate;

  public ExecTimeCallback(Action<uint, double> callback) {
    this.callback = callback;
    swigDelegate = new SwigDelegate(SwigCall);
  }

  internal static HandleRef getCPtr(ExecTimeCallback obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : new HandleRef(obj, Marshal.GetFunctionPointerForDelegate(obj.swigDelegate));
  }

  /// <summary>
  /// An exception must not unwind through the native caller: it is stored and the wrapper rethrows it.
  /// </summary>
  private void SwigCall(uint JobID, double ExecTime) {
    try {
      callback(JobID, ExecTime);
    } catch (Exception e) {
      syncAXISPINVOKE.SWIGPendingException.Set(e);
    }
  }
}
