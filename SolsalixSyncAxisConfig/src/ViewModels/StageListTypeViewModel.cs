/*
 * Wraps the stage list model in one StageTypeViewModel per stage and relays every stage's change
 * notification as its own. UpdateModel writes edits back by updating each stage first and then
 * replacing the model's array with the stage models in list order. Validate, IsValid and GetError
 * each handle the list's own state before they go on to the stages.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// The stages of the stage configuration, one view model each. A list without stages gets one
    /// new stage, as a new configuration has.
    /// </summary>
    public class StageListTypeViewModel : ObservableEntity
    {
        private StageListType model;
        private List<StageTypeViewModel> stages;

        public StageListTypeViewModel(StageListType model, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            // The null-or-empty check runs on the model that was passed in, so that model itself
            // gains the default stage, and the stage list is never empty.
            this.model = model ?? new StageListType();
            if (this.model.Stage == null || this.model.Stage.Length == 0)
            {
                this.model.Stage = new[] { StageType.CreateNew() };
            }
            // The index i becomes each stage's number. Each stage gets its path from
            // CreateObjectPath("Stage") and sits one hierarchy level below the list.
            this.stages = this.model.Stage
                .Select((x, i) => new StageTypeViewModel(x, i, CreateObjectPath("Stage"), hierarchyLevel + 1))
                .ToList();
            // A change in any stage is reported under the stage's property name, so the stage
            // configuration re-links the list into its model.
            foreach (var stage in stages)
                stage.PropertyChanged += OnStageChanged;
        }

        private void OnStageChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the property name is forwarded, so a listener cannot tell which stage changed.
            OnNotifyPropertyChanged(e.PropertyName);
        }

        public StageListType Model
        {
            get { return model; }
        }

        public IEnumerable<StageTypeViewModel> Stages
        {
            get { return stages; }
        }

        public void ResetState(StageListTypeViewModel other)
        {
        }

        public override void UpdateModel()
        {
            base.UpdateModel();
            foreach (var stage in stages)
                stage.UpdateModel();
            // The array is rebuilt after every stage has updated, so the model order always
            // matches the view model order.
            model.Stage = stages.Select(x => x.Model).ToArray();
        }

        public override void Validate()
        {
            base.Validate();
            foreach (var stage in stages)
                stage.Validate();
        }

        public override bool IsValid()
        {
            // The && stops at an invalid list, and All stops at the first invalid stage.
            return base.IsValid() && stages.All(x => x.IsValid());
        }

        public override string GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());
            foreach (var stage in stages)
                sb.Append(MakeErrorString(stage.Title, stage.GetError()));
            return sb.ToString();
        }
    }
}
