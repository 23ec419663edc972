/*
 * Wraps a stage configuration entity for binding, with child view models for the delay shift, the
 * CTIME value and the stage list. The constructor builds the children over the entity's parts and
 * hooks their change events, so each edit is written back into the entity at once. The entity's
 * own property changes are raised again under the same names. UpdateModel does the same write-back
 * on request, after each child has updated itself. A delay or CTIME child with no value sets the
 * matching entity part to null.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Text;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class StageConfigTypeViewModel : ObservableEntity
    {
        private StageConfigType model;
        private TimeShiftMax1sViewModel delay;
        private CTimeViewModel ctime;

        private StageListTypeViewModel stageList;

        public StageConfigTypeViewModel(StageConfigType model, String objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new StageConfigType();
            // A missing delay shift gets a zero delay so its child view model has an entity to
            // edit; CTIME is passed on as is, even when null.
            if (this.model.DelayShift == null)
            {
                this.model.DelayShift = new TimeShiftMax1s() { Value = 0.0 };
            }
            delay = new TimeShiftMax1sViewModel(this.model.DelayShift, hierarchyLevel + 1);
            ctime = new CTimeViewModel(this.model.CTIME, hierarchyLevel + 1);

            // The stage list child gets its own object path, named StageList, under this one.
            stageList = new StageListTypeViewModel(this.model.StageList, this.CreateObjectPath("StageList"), hierarchyLevel + 1);

            // Raises entity changes again under the same property name, so bindings to this view
            // model follow edits made directly on the entity.
            this.model.PropertyChanged += (x, e) => { this.OnNotifyPropertyChanged(e.PropertyName); };
            delay.PropertyChanged += OnDelayChanged;
            ctime.PropertyChanged += OnCTimeChanged;
            stageList.PropertyChanged += OnStageListChanged;
        }

        /// <summary>
        /// Only the stage list state is copied. other must not be null, since its StageList is read
        /// without a check.
        /// </summary>
        public void ResetState(StageConfigTypeViewModel other)
        {
            stageList.ResetState(other.StageList);
        }

        private void OnStageListChanged(object sender, PropertyChangedEventArgs e)
        {
            model.StageList = stageList.Model;
        }

        private void OnDelayChanged(object sender, PropertyChangedEventArgs e)
        {
            // Example: clearing the delay field leaves Value empty, so the entity's DelayShift
            // becomes null. Any value, including 0, keeps the child's model.
            model.DelayShift = delay.Value.HasValue ? delay.Model : null;
        }

        private void OnCTimeChanged(object sender, PropertyChangedEventArgs e)
        {
            model.CTIME = ctime.Value.HasValue ? ctime.Model : null;
        }

        public override string GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());
            sb.Append(MakeErrorString("Delay", delay.GetError()));
            sb.Append(MakeErrorString("CTIME", ctime.GetError()));
            sb.Append(MakeErrorString("Stages", stageList.GetError()));
            return sb.ToString();
        }

        /// <summary>
        /// Children write their edits into their own entities first. Then those entities, or null
        /// for an empty delay or CTIME, are assigned into the wrapped entity.
        /// </summary>
        public override void UpdateModel()
        {
            base.UpdateModel();

            delay.UpdateModel();
            ctime.UpdateModel();
            model.DelayShift = delay.Value.HasValue ? delay.Model : null;
            model.CTIME = ctime.Value.HasValue ? ctime.Model : null;
            
            stageList.UpdateModel();
            model.StageList = stageList.Model;
        }

        public override void Validate()
        {
            base.Validate();
            delay.Validate();
            ctime.Validate();
            stageList.Validate();
        }

        public override bool IsValid()
        {
            // && stops at the first invalid part, checked in delay, CTIME, stage list order.
            return base.IsValid()
                && delay.IsValid()
                && ctime.IsValid()
                && stageList.IsValid();
        }

        public StageConfigTypeMonitoringLevel MonitoringLevel
        {
            get { return model.MonitoringLevel; }
            set { model.MonitoringLevel = value; }
        }

        public StageConfigType Model
        {
            get { return model; }
        }

        public TimeShiftMax1sViewModel DelayShift
        {
            get { return delay; }
        }

        public CTimeViewModel CTIME
        {
            get { return ctime; }
        }

        public StageListTypeViewModel StageList
        {
            get { return stageList; }
        }
    }
}
