/*
 * Wraps a LaserSwitchConfigType together with three timing child view models: pre-trigger time,
 * switch offset time and minimum laser-off time. Each child is built lazily from the matching
 * model value. The constructor reads every child getter, so all three exist, and subscribes to
 * their change events. From then on, any change in a child copies all three child models back into
 * this model through UpdateModel. Changes raised by the model itself are re-raised under the same
 * property name.
 */
using System;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System.ComponentModel;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class LaserSwitchConfigTypeViewModel : ObservableEntity
    {
        #region fields

        private LaserSwitchConfigType model;
        /// <summary>
        /// Each of these three backing fields is filled on the first read of its property getter
        /// and then reused.
        /// </summary>
        private TimeShiftViewModel preTriggerTime;
        private TimeShiftMax1sViewModel switchOffsetTime;
        private DurationMin1over64usViewModel laserMinOffTime;

        #endregion fields

        #region ctor

        public LaserSwitchConfigTypeViewModel(LaserSwitchConfigType model, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new LaserSwitchConfigType();
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
            // Reading the property here creates the child before subscribing, so UpdateModel never
            // finds one of these fields null.
            this.LaserPreTriggerTime.PropertyChanged += new PropertyChangedEventHandler(OnChangedHandler);
            this.LaserSwitchOffsetTime.PropertyChanged += new PropertyChangedEventHandler(OnChangedHandler);
            this.LaserMinOffTime.PropertyChanged += new PropertyChangedEventHandler(OnChangedHandler);

            // First sync, so that the model's three timing fields hold the same objects the
            // children expose from the start.
            UpdateModel();
        }

        /// <summary>
        /// Any property change on any child triggers a copy of all three timing models, not only
        /// the one that changed.
        /// </summary>
        private void OnChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            UpdateModel();
        }

        public override void UpdateModel()
        {
            // The base update runs first, and then the three timing fields are replaced with the
            // children's current models.
            base.UpdateModel();            

            this.model.LaserPreTriggerTime = this.LaserPreTriggerTime.Model;
            this.model.LaserSwitchOffsetTime = this.LaserSwitchOffsetTime.Model;
            this.model.LaserMinOffTime = this.LaserMinOffTime.Model;
        }


        #endregion ctor


        #region properties

        public LaserSwitchConfigType Model
        {
            get { return this.model; }
        }

        public string Unit
        {
            get
            {
                return this.model.Unit;
            }
        }

        public TimeShiftViewModel LaserPreTriggerTime
        {
            get
            {
                if (this.preTriggerTime == null)
                {
                    // Children sit one hierarchy level below this one. Setting Minimum to
                    // Double.MinValue leaves the pre-trigger time with no practical lower bound.
                    this.preTriggerTime = new TimeShiftViewModel(model.LaserPreTriggerTime, hierarchyLevel + 1)
                    {
                        Minimum = Double.MinValue
                    };
                }

                return this.preTriggerTime;
            }
        }
        public TimeShiftMax1sViewModel LaserSwitchOffsetTime
        {
            get
            {
                if (this.switchOffsetTime == null)
                {
                    // Like the pre-trigger time, the switch offset gets Minimum = Double.MinValue,
                    // so negative shifts are allowed here.
                    this.switchOffsetTime = new TimeShiftMax1sViewModel(model.LaserSwitchOffsetTime, hierarchyLevel + 1)
                    {
                        Minimum = Double.MinValue
                    };
                }

                return this.switchOffsetTime;
            }
        }
        public DurationMin1over64usViewModel LaserMinOffTime
        {
            get
            {
                if (this.laserMinOffTime == null)
                {
                    // Unlike the two time shifts, the minimum off time gets a positive Minimum of
                    // 1.5625E-08, so zero and negative durations fall below it.
                    this.laserMinOffTime = new DurationMin1over64usViewModel(model.LaserMinOffTime, hierarchyLevel + 1)
                    {
                        Minimum = 1.5625E-08
                    };
                }

                return this.laserMinOffTime;
            }
        }

        #endregion properties
    }
}
