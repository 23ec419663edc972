/*
 * Defines three IP search modes and an interface for collections that check and remove an item.
 */
using Solsalix.SyncAxisConfig.Model;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public enum IPSearchType
    {
        Broadcast = 0,
        IPScan = 1,
        IPList = 2
    }

    public interface IRemoveable
    {
        void Remove(object item);
        bool CanRemove(object item);
    }
}
