/*
 * Exposes seven laser control flags of the entity as nullable booleans for binding. Each getter
 * returns the entity value and each setter writes it back with null turned into false, so these
 * setters never pass null to the entity. Entity changes are raised again under the same name,
 * which keeps bindings to these same-named properties current.
 */
using System.Collections.Generic;
using Solsalix.SyncAxisConfig.Model.Entities;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class LaserControlFlagsTypeViewModel : Mvvm.ObservableEntity
    {
        /// <summary>
        /// Never null after construction; a missing entity is replaced by a new one.
        /// </summary>
        private LaserControlFlagsType model;

        public LaserControlFlagsTypeViewModel(LaserControlFlagsType model, string objectPath, int hierarchyLevel) : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new LaserControlFlagsType();
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
        }

        public LaserControlFlagsType Model { get { return this.model; } }

        public bool? LaserDisable
        {
            get { return this.model.LaserDisable; }
            // GetValueOrDefault maps null to false, so clearing the value in the view stores
            // false; the same holds for every flag below.
            set { this.model.LaserDisable = value.GetValueOrDefault(); }
        }

        public bool? PulseSwitchSetting
        {
            get { return this.model.PulseSwitchSetting; }
            set { this.model.PulseSwitchSetting = value.GetValueOrDefault(); }
        }

        public bool? LaserSignalPhaseShift
        {
            get { return this.model.LaserSignalPhaseShift; }
            set { this.model.LaserSignalPhaseShift = value.GetValueOrDefault(); }
        }

        public bool? LaserOnSignalActiveLow
        {
            get { return this.model.LaserOnSignalActiveLow; }
            set { this.model.LaserOnSignalActiveLow = value.GetValueOrDefault(); }
        }

        public bool? Laser1Laser2SignalActiveLow
        {
            get { return this.model.Laser1Laser2SignalActiveLow; }
            set { this.model.Laser1Laser2SignalActiveLow = value.GetValueOrDefault(); }
        }

        public bool? LaserPulsesAtRisingEdge
        {
            get { return this.model.LaserPulsesAtRisingEdge; }
            set { this.model.LaserPulsesAtRisingEdge = value.GetValueOrDefault(); }
        }

        public bool? OutputSynchronizationOn
        {
            get { return this.model.OutputSynchronizationOn; }
            set { this.model.OutputSynchronizationOn = value.GetValueOrDefault(); }
        }
    }
}
