using System;
using System.Runtime.InteropServices;

/// <summary>
/// The channel set of the multi_para list commands, passed to the native side as its pointer.
/// </summary>
public class slsc_MultiParaChannels {
  private HandleRef swigCPtr;

  internal slsc_MultiParaChannels(IntPtr cPtr, bool cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(slsc_MultiParaChannels obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}
