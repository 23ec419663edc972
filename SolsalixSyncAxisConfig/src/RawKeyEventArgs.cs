using System;

namespace Solsalix.SyncAxisConfig
{
    /// <summary>
    /// Arguments of RawKeyEventHandler (KeyHook.cs); nothing raises such an event yet.
    /// </summary>
    public class RawKeyEventArgs : EventArgs
    {
    }
}
