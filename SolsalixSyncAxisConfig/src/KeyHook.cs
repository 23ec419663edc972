/*
 * Declares the callback signature for handlers that take a sender and RawKeyEventArgs.
 */
namespace Solsalix.SyncAxisConfig
{
    public delegate void RawKeyEventHandler(object sender, RawKeyEventArgs args);
}
