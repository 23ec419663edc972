/*
 * Edits the automatic laser control settings. These are five channel configurations (two analog
 * outputs, half period, pulse length and spot distance) plus the set of active channels, which
 * holds one selectable entry per ChannelType value. Each child view model is built with the
 * matching entry, and its model object is written into the laser control model. When a child
 * changes, its handler copies the child's model in if the child is defined. It then runs
 * EnsureValidChannelCombinations, which deselects channels that may not be active together and
 * rewrites the model's active channel list. Validate reports the same rules as errors, and
 * GetError gathers this object's messages and those of each invalid child.
 */
using System;
using System.Linq;
using System.Text;

using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class LaserConfigTypeAutomaticLaserControlViewModel : ObservableEntity
    {
        private LaserConfigTypeAutomaticLaserControl model;
        /// <summary>
        /// One entry per ChannelType value, selected when the model lists that channel. The model's
        /// ActiveChannel array is rebuilt from these entries whenever the selection is enforced or
        /// the model is updated.
        /// </summary>
        private readonly ObservableCollectionEx<ChannelTypeViewModel> activeChannels;
        private readonly ChannelConfigurationAnalogOutTypeViewModel analogOut1;
        private readonly ChannelConfigurationAnalogOutTypeViewModel analogOut2;
        private readonly ChannelConfigurationTimeTypeViewModel halfPeriod;
        private readonly ChannelConfigurationTimeTypeViewModel pulseLength;
        private readonly ChannelConfigurationDistanceTypeViewModel spotDistance;

        public LaserConfigTypeAutomaticLaserControlViewModel(LaserConfigTypeAutomaticLaserControl model, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new LaserConfigTypeAutomaticLaserControl();

            activeChannels = new ObservableCollectionEx<ChannelTypeViewModel>();

            // A missing active channel list counts as empty, so every entry starts unselected.
            var activeChannelModel = this.model.ActiveChannel ?? new ChannelType[0];
            foreach(ChannelType item in Enum.GetValues(typeof(ChannelType)))
            {
                this.activeChannels.Add(new ChannelTypeViewModel(item, activeChannelModel.Contains(item), hierarchyLevel + 1));
            }

            // Each child receives the activeChannels entry for its own channel.
            analogOut1 = new ChannelConfigurationAnalogOutTypeViewModel(this.model.AnalogOut1, this.activeChannels.FirstOrDefault<ChannelTypeViewModel>(x => x.ChannelType == ChannelType.AnalogOut1), "Analog Out 1", CreateObjectPath("AnalogOut1"), hierarchyLevel + 1);
            analogOut2 = new ChannelConfigurationAnalogOutTypeViewModel(this.model.AnalogOut2, this.activeChannels.FirstOrDefault<ChannelTypeViewModel>(x => x.ChannelType == ChannelType.AnalogOut2), "Analog Out 2", CreateObjectPath("AnalogOut2"), hierarchyLevel + 1);
            halfPeriod = new ChannelConfigurationTimeTypeViewModel(this.model.HalfPeriod, this.activeChannels.FirstOrDefault<ChannelTypeViewModel>(x => x.ChannelType == ChannelType.HalfPeriod), "Half Period", CreateObjectPath("HalfPeriod"), hierarchyLevel + 1);
            pulseLength = new ChannelConfigurationTimeTypeViewModel(this.model.PulseLength, this.activeChannels.FirstOrDefault<ChannelTypeViewModel>(x => x.ChannelType == ChannelType.PulseLength), "Pulse Length", CreateObjectPath("PulseLength"), hierarchyLevel + 1);
            spotDistance = new ChannelConfigurationDistanceTypeViewModel(this.model.SpotDistance, this.activeChannels.FirstOrDefault<ChannelTypeViewModel>(x => x.ChannelType == ChannelType.SpotDistance), "Spot Distance", CreateObjectPath("SpotDistance"), hierarchyLevel + 1);

            // Writes each child's model back, so the laser control model holds the objects
            // returned by the children's Model properties.
            this.model.AnalogOut1 = this.analogOut1.Model;
            this.model.AnalogOut2 = this.analogOut2.Model;
            this.model.HalfPeriod = this.halfPeriod.Model;
            this.model.PulseLength = this.pulseLength.Model;
            this.model.SpotDistance = this.spotDistance.Model;

            // Handlers are attached only after the children and model are linked, so construction
            // does not pass through EnsureValidChannelCombinations.
            activeChannels.ItemChanged += this.ActiveChannels_ItemChanged;
            this.model.PropertyChanged += (x, e) => this.OnNotifyPropertyChanged(e.PropertyName);

            analogOut1.PropertyChanged += this.OnAnalogOut1Changed;
            analogOut2.PropertyChanged += this.OnAnalogOut2Changed;
            halfPeriod.PropertyChanged += this.OnHalfPeriodChanged;
            pulseLength.PropertyChanged += this.OnPulseLengthChanged;
            spotDistance.PropertyChanged += this.OnSpotDistanceChanged;
        }

        /// <summary>
        /// Copies only each child's IsShown flag from another instance. No settings or channel
        /// selections are copied.
        /// </summary>
        public void ResetState(LaserConfigTypeAutomaticLaserControlViewModel other)
        {
            this.analogOut1.IsShown = other.AnalogOut1.IsShown;
            this.analogOut2.IsShown = other.AnalogOut2.IsShown;
            this.halfPeriod.IsShown = other.HalfPeriod.IsShown;
            this.pulseLength.IsShown = other.PulseLength.IsShown;
            this.spotDistance.IsShown = other.SpotDistance.IsShown;
        }

        /// <summary>
        /// Receives the child that just changed. Clearing IsDefined deselects that child's channel
        /// and returns early. Any other property change, or none, applies the pairwise rules. The
        /// count rule then runs in every case that did not return early, and the selection is
        /// written to model.ActiveChannel.
        /// </summary>
        private void EnsureValidChannelCombinations(ChannelConfigurationViewModelBase vm, PropertyChangedEventArgs propertyChanged)
        {
            if(propertyChanged != null && propertyChanged.PropertyName == "IsDefined")
            {
                // unselect active channel when disabled definition in UI
                if (!vm.IsDefined)
                {
                    if (vm.IsActive != null)
                    {
                        vm.IsActive.IsSelected = false;
                        return;
                    }
                }
            }
            else
            {
                // Block incompatible active channels

                // Pulse Length can be active with anything.
                if (vm != this.pulseLength)
                {
                    // Laser Control Analog Out 1 / 2
                    if (this.analogOut1.IsDefined && this.analogOut1.IsActive.IsSelected &&
                        this.analogOut2.IsDefined && this.analogOut2.IsActive.IsSelected)
                    {
                        // Someone is selected now and too many channels are active -> deactivate the one that was not changed now
                        if (vm == this.analogOut1)
                        {
                            this.analogOut2.IsActive.IsSelected = false;
                        }
                        else
                        {
                            this.analogOut1.IsActive.IsSelected = false;
                        }
                    }

                    // Laser Control Half Period / Spot Distance do not work together
                    if (this.halfPeriod.IsDefined && this.halfPeriod.IsActive.IsSelected &&
                        this.spotDistance.IsDefined && this.spotDistance.IsActive.IsSelected)
                    {
                        // if anyone of them is selected now and both are active, the other one has to be deactivated
                        if (vm == this.halfPeriod)
                        {
                            this.spotDistance.IsActive.IsSelected = false;
                        }
                        else
                        {
                            this.halfPeriod.IsActive.IsSelected = false;
                        }
                    }
                }
            }

            // Count channels and fix it if some new one got activated
            int numActiveChannels = this.activeChannels.Where(x => x.IsSelected && x.ChannelType != ChannelType.SpotDistance).Count();
            if(numActiveChannels > 1)
            {
                // Ok, too many active channels (SpotDistance is not counted)
                // deactivate all others, but the one that is changing its state right now
                foreach(ChannelTypeViewModel item in this.activeChannels)
                {
                    if(item.IsSelected && item.ChannelType != ChannelType.SpotDistance && item != vm.IsActive)
                    {
                        item.IsSelected = false;
                        --numActiveChannels;

                        if (numActiveChannels < 2)
                            break;
                    }
                }
            }

            // The selection is stored in ChannelType order, not the order in which channels were
            // selected.
            this.model.ActiveChannel = activeChannels.Where(x => x.IsSelected).Select(x => x.ChannelType).ToArray();
        }

        #region Model Data Update Events
        /// <summary>
        /// Each of these handlers copies its child's model into the laser control model only while
        /// the child is defined, so an undefined child leaves the earlier reference in place. It
        /// then applies the channel rules.
        /// </summary>
        void OnAnalogOut1Changed(object sender, PropertyChangedEventArgs e)
        {
            if (analogOut1.IsDefined)
            {
                this.model.AnalogOut1 = analogOut1.Model;
            }
            EnsureValidChannelCombinations(analogOut1, e);
        }
        void OnAnalogOut2Changed(object sender, PropertyChangedEventArgs e)
        {
            if (analogOut2.IsDefined)
            {
                this.model.AnalogOut2 = analogOut2.Model;
            }
            EnsureValidChannelCombinations(analogOut2, e);
        }
        void OnHalfPeriodChanged(object sender, PropertyChangedEventArgs e)
        {
            if (halfPeriod.IsDefined)
            {
                this.model.HalfPeriod = halfPeriod.Model;
            }
            EnsureValidChannelCombinations(halfPeriod, e);
        }
        void OnPulseLengthChanged(object sender, PropertyChangedEventArgs e)
        {
            if (pulseLength.IsDefined)
            {
                this.model.PulseLength = pulseLength.Model;
            }
            EnsureValidChannelCombinations(pulseLength, e);
        }
        void OnSpotDistanceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (spotDistance.IsDefined)
            {
                this.model.SpotDistance = spotDistance.Model;
            }
            EnsureValidChannelCombinations(spotDistance, e);
        }

        /// <summary>
        /// ActiveChannels and HasActiveChannels are derived from the entries, so any entry change
        /// announces both.
        /// </summary>
        void ActiveChannels_ItemChanged(object sender, ObservableCollectionEx<ChannelTypeViewModel>.ItemChangedEventArgs e)
        {
            this.OnNotifyPropertyChanged(() => this.ActiveChannels);
            this.OnNotifyPropertyChanged(() => this.HasActiveChannels);
        }
        #endregion

        public LaserConfigTypeAutomaticLaserControl Model
        {
            get
            {
                return model;
            }
        }

        /// <summary>
        /// Children update their own models first. The selection and all five child model
        /// references are then written again regardless of IsDefined, so any copy a handler skipped
        /// is caught up here.
        /// </summary>
        public override void UpdateModel()
        {
            analogOut1.UpdateModel();
            analogOut2.UpdateModel();
            halfPeriod.UpdateModel();
            pulseLength.UpdateModel();
            spotDistance.UpdateModel();

            base.UpdateModel();
            model.ActiveChannel = activeChannels.Where(x => x.IsSelected).Select(x => x.ChannelType).ToArray();
            model.AnalogOut1 = analogOut1.Model;
            model.AnalogOut2 = analogOut2.Model;
            model.HalfPeriod = halfPeriod.Model;
            model.PulseLength = pulseLength.Model;
            model.SpotDistance = spotDistance.Model;
        }

        /// <summary>
        /// Display names of the selected entries, in ChannelType order.
        /// </summary>
        public string[] ActiveChannels
        {
            get
            {
                return this.activeChannels.Where(x => { return x.IsSelected; }).Select(x => { return x.Name; }).ToArray();
            }
        }

        public bool HasActiveChannels
        {
            get
            {
                return this.activeChannels.Any(x => { return x.IsSelected; });
            }
        }

        /// <summary>
        /// The rules run in order: all entries' names must differ, at most two channels may be
        /// selected, Half Period never goes with Spot Distance, and a second channel is allowed
        /// only together with Spot Distance. Each count rule returns after its error, so at most
        /// one of them is reported. For example, Analog Out 1 plus Pulse Length passes the first
        /// two count checks and fails the last, while Analog Out 1 plus Spot Distance passes all of
        /// them.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            analogOut1.Validate();
            analogOut2.Validate();
            halfPeriod.Validate();
            pulseLength.Validate();
            spotDistance.Validate();

            if(activeChannels.Any())
            {
                if (activeChannels.Select(x => x.Name).Distinct().Count() != activeChannels.Count)
                {
                    this.AddError("ActiveChannels", "Channels must have different names");
                }
            }

            if (activeChannels.Count(x => x.IsSelected) > 2)
            {
                this.AddError("ActiveChannelCount", "Maximum 2 Channels may be active");
                return;
            }

            if(activeChannels.Count(x => x.IsSelected && (x.ChannelType == ChannelType.HalfPeriod || x.ChannelType == ChannelType.SpotDistance)) > 1)
            {
                this.AddError("ActiveChannelCombination", "Channels SpotDistance and HalfPeriod may not be active together");
                return;
            }

            if (activeChannels.Count(x => x.IsSelected) > 1)
            {
                if (!activeChannels.Any(x => x.ChannelType == ChannelType.SpotDistance && x.IsSelected))
                {
                    this.AddError("ActiveChannelCombination", "Channel SpotDistance must be active, when 2 active channels are selected");
                    return;
                }
            }
        }

        /// <summary>
        /// Stops at the first invalid part, while GetError lists every invalid child separately.
        /// </summary>
        public override bool IsValid()
        {
            return (
                base.IsValid() &&
                analogOut1.IsValid() &&
                analogOut2.IsValid() &&
                halfPeriod.IsValid() &&
                pulseLength.IsValid() &&
                spotDistance.IsValid()
            );
        }

        /// <summary>
        /// Starts with this object's own errors, then appends one entry per invalid child, keyed by
        /// the child's name.
        /// </summary>
        public override string GetError()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.MakeErrorString());

            if (!analogOut1.IsValid())
                sb.Append(base.MakeErrorString("AnalogOut1", this.analogOut1.GetError()));
            if (!analogOut2.IsValid())
                sb.Append(base.MakeErrorString("AnalogOut2", this.analogOut2.GetError()));
            if (!halfPeriod.IsValid())
                sb.Append(base.MakeErrorString("HalfPeriod", this.halfPeriod.GetError()));
            if (!pulseLength.IsValid())
                sb.Append(base.MakeErrorString("PulseLength", this.pulseLength.GetError()));
            if (!spotDistance.IsValid())
                sb.Append(base.MakeErrorString("SpotDistance", this.spotDistance.GetError()));

            return sb.ToString();
        }

        public ChannelConfigurationAnalogOutTypeViewModel AnalogOut1
        {
            get
            {
                return analogOut1;
            }
        }
        public ChannelConfigurationAnalogOutTypeViewModel AnalogOut2
        {
            get
            {
                return analogOut2;
            }
        }
        public ChannelConfigurationTimeTypeViewModel HalfPeriod
        {
            get
            {
                return halfPeriod;
            }
        }
        public ChannelConfigurationTimeTypeViewModel PulseLength
        {
            get
            {
                return pulseLength;
            }
        }
        public ChannelConfigurationDistanceTypeViewModel SpotDistance
        {
            get
            {
                return spotDistance;
            }
        }
    }
}
