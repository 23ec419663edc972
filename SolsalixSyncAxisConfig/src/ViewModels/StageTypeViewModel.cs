/*
 * Wraps one stage for editing, with a child view model for its dynamic limits and one for its work
 * area; the children's models are written back into the stage, so the stage and the children share
 * the same objects. Change notifications from the stage and from both children are re-raised here
 * under their own property names. Update, validation and error text run over the base first, then
 * the limits, then the work area.
 */
using System.ComponentModel;
using System.Text;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// One stage: its dynamic limits and its work area. Both are always present, created with
    /// defaults when the model has none.
    /// </summary>
    public class StageTypeViewModel : ObservableEntity
    {
        private int index;
        private StageType model;
        private StageDynamicLimitsTypeViewModel stageDynamicLimits;
        private RectangleTypeViewModel workArea;

        public StageTypeViewModel(StageType model, int index, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            this.index = index;
            // A null model is replaced by a new stage, so model is never null after construction
            // and the children always have a stage to read from.
            this.model = model ?? StageType.CreateNew();
            this.stageDynamicLimits = new StageDynamicLimitsTypeViewModel(this.model.StageDynamicLimits, CreateObjectPath("StageDynamicLimits"), hierarchyLevel + 1);
            this.workArea = new RectangleTypeViewModel(this.model.WorkArea, hierarchyLevel + 1);
            // Points the stage at the children's models. This runs before the handlers below are
            // attached, so these two assignments are not forwarded as changes.
            this.model.StageDynamicLimits = this.stageDynamicLimits.Model;
            this.model.WorkArea = this.workArea.Model;

            this.model.PropertyChanged += OnChildChanged;
            this.stageDynamicLimits.PropertyChanged += OnChildChanged;
            this.workArea.PropertyChanged += OnChildChanged;
        }

        /// <summary>
        /// Only the property name is passed on and the sender is dropped, so a listener cannot tell
        /// whether the stage or one of its children changed.
        /// </summary>
        private void OnChildChanged(object sender, PropertyChangedEventArgs e)
        {
            OnNotifyPropertyChanged(e.PropertyName);
        }

        public string Title
        {
            // index is zero-based, so index 0 gives "Stage 1".
            get { return string.Format("Stage {0}", index + 1); }
        }

        public StageType Model
        {
            get { return model; }
        }

        public StageDynamicLimitsTypeViewModel StageDynamicLimits
        {
            get { return stageDynamicLimits; }
        }

        public RectangleTypeViewModel WorkArea
        {
            get { return workArea; }
        }

        /// <summary>
        /// The children flush their edits first, and then the stage is pointed at whatever Model
        /// each child holds afterwards.
        /// </summary>
        public override void UpdateModel()
        {
            base.UpdateModel();
            stageDynamicLimits.UpdateModel();
            workArea.UpdateModel();
            model.StageDynamicLimits = stageDynamicLimits.Model;
            model.WorkArea = workArea.Model;
        }

        public override void Validate()
        {
            base.Validate();
            stageDynamicLimits.Validate();
            workArea.Validate();
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first false, so the children are not asked when the
        /// base part is already invalid.
        /// </summary>
        public override bool IsValid()
        {
            return base.IsValid() && stageDynamicLimits.IsValid() && workArea.IsValid();
        }

        public override string GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());
            sb.Append(MakeErrorString("StageDynamicLimits", stageDynamicLimits.GetError()));
            sb.Append(MakeErrorString("WorkArea", workArea.GetError()));
            return sb.ToString();
        }
    }
}
