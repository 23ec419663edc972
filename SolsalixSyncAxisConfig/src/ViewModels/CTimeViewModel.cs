using Solsalix.SyncAxisConfig.Model.Entities;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// The CTIME of the stage configuration, a duration of at most one second; an empty value
    /// leaves CTIME out of the model.
    /// </summary>
    public class CTimeViewModel : DurationMax1sViewModel
    {
        public CTimeViewModel(DurationMax1s model, int hierarchyLevel) : base(model, hierarchyLevel)
        {
        }
    }
}
