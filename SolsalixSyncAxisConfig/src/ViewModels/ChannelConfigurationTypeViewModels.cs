/*
 * Lets a channel's distance-based or time-based configuration be edited, each view model wrapping
 * an entity plus three child view models for its shift, radius-factor curve and velocity-factor
 * curve. The shared base builds the children in Init and listens to them. When a child raises a
 * change with a null property name, the base hands that child's current entity to the subclass's
 * OnPropertyChanged, which stores it on the wrapped entity; named changes are only re-raised. The
 * Model getters copy all three child entities back before returning, so reading Model is where
 * edits are gathered. Init must run after the base constructor has set IsActive, which Init
 * subscribes to and may deselect.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// Wraps a ChannelConfigurationDistanceType; the time-type view model below repeats the same
    /// logic for its own entity, so a change here usually needs mirroring there.
    /// </summary>
    public class ChannelConfigurationDistanceTypeViewModel
        : ChannelConfigurationViewModelBase
    {
        private ChannelConfigurationDistanceType model;
        /// <summary>
        /// Held apart from the entity and returned by the getter; copied from the entity only when
        /// a model was passed, otherwise it starts at 0.
        /// </summary>
        private double defaultOutput;
        private bool isShown;

        /// <summary>
        /// Whether a model was supplied becomes the initial IsDefined, so the base sees an
        /// undefined channel while Init runs.
        /// </summary>
        public ChannelConfigurationDistanceTypeViewModel(ChannelConfigurationDistanceType model,
            ChannelTypeViewModel isActive, string title, string objectPath, int hierarchyLevel)
            : base(isActive, title, objectPath, (model != null), hierarchyLevel)
        {
            this.model = model ?? new ChannelConfigurationDistanceType { Shift = new ChannelConfigurationTypeShift { Value = 0 } };
            if (model != null)
            {
                this.defaultOutput = this.model.DefaultOutput;
            }
            // With no model the radius and velocity parts are null; the shift and radius-factor
            // view models create empty entities of their own for null input.
            Init(this.model.Shift, this.model.RadiusFactor, this.model.VelocityFactor);
            // Set only after Init, so with no model Init has already deselected IsActive; from
            // here on the channel reports itself as defined in both cases.
            IsDefined = true;
        }

        /// <summary>
        /// Called by the base when a child raises a change with a null name; only non-null
        /// arguments are written, so a shift whose value is empty (its Model is null) leaves the
        /// entity's current Shift untouched here.
        /// </summary>
        protected override void OnPropertyChanged(ChannelConfigurationTypeShift shift, CharacteristicCurveRadiusFactorType radiusFactor, CharacteristicCurveVelocityFactorType velocityFactor)
        {
            if (shift != null)
            {
                this.model.Shift = shift;
            }
            if (radiusFactor != null)
            {
                this.model.RadiusFactor = radiusFactor;
            }
            if (velocityFactor != null)
            {
                this.model.VelocityFactor = velocityFactor;
            }
        }

        /// <summary>
        /// Pushes all three child entities onto the wrapped entity on every read; unlike
        /// OnPropertyChanged this does write null, so a shift with no value clears model.Shift.
        /// </summary>
        public ChannelConfigurationDistanceType Model
        {
            get
            {
                {
                    model.RadiusFactor = RadiusFactor.Model;
                    model.VelocityFactor = VelocityFactor.Model;
                    model.Shift = Shift.Model;
                }
                return model;
            }
        }

        /// <summary>
        /// Both bounds mirror the Range attribute on DefaultOutput.
        /// </summary>
        public int MinDefaultOutput => 0;

        public double MaxDefaultOutput => double.MaxValue;

        public string Unit => model.Unit;

        [Range(0, double.MaxValue)]
        public double DefaultOutput
        {
            get { return this.defaultOutput; }
            set
            {
                // Rounds to 10 decimal places before storing in the field and the entity, e.g.
                // 0.12345678901234 becomes 0.123456789; the value is stored even if validation
                // then fails.
                this.defaultOutput = Math.Round(value, 10);
                this.model.DefaultOutput = defaultOutput;
                // A change notification is raised from here only when Validate returns false.
                if (!Validate(() => DefaultOutput))
                {
                    OnNotifyPropertyChanged(() => DefaultOutput);
                }
            }
        }

        /// <summary>
        /// Lives only on the view model, not in the entity, and notifies on every set even when the
        /// value is unchanged.
        /// </summary>
        public bool IsShown
        {
            get { return this.isShown; }
            set
            {
                this.isShown = value;
                OnNotifyPropertyChanged("IsShown");
            }
        }
    }

    /// <summary>
    /// Same shape as the distance view model, wrapping ChannelConfigurationTimeType; a null model
    /// again gives an undefined channel and a new entity with a zero shift.
    /// </summary>
    public class ChannelConfigurationTimeTypeViewModel
        : ChannelConfigurationViewModelBase
    {
        private ChannelConfigurationTimeType model;
        private double defaultOutput;
        private bool isShown;

        public ChannelConfigurationTimeTypeViewModel(ChannelConfigurationTimeType model, ChannelTypeViewModel isActive,
            string title, string objectPath, int hierarchyLevel)
            : base(isActive, title, objectPath, (model != null), hierarchyLevel)
        {
            this.model = model ?? new ChannelConfigurationTimeType { Shift = new ChannelConfigurationTypeShift() { Value = 0 } };
            if (model != null)
            {
                this.defaultOutput = this.model.DefaultOutput;
            }
            Init(this.model.Shift, this.model.RadiusFactor, this.model.VelocityFactor);
            IsDefined = true;
        }

        protected override void OnPropertyChanged(ChannelConfigurationTypeShift shift, CharacteristicCurveRadiusFactorType radiusFactor, CharacteristicCurveVelocityFactorType velocityFactor)
        {
            if (shift != null)
            {
                this.model.Shift = shift;
            }
            if (radiusFactor != null)
            {
                this.model.RadiusFactor = radiusFactor;
            }
            if (velocityFactor != null)
            {
                this.model.VelocityFactor = velocityFactor;
            }
        }

        public ChannelConfigurationTimeType Model
        {
            get
            {
                {
                    model.RadiusFactor = RadiusFactor.Model;
                    model.VelocityFactor = VelocityFactor.Model;
                    model.Shift = Shift.Model;
                }
                return model;
            }
        }

        public int MinDefaultOutput => 0;

        public double MaxDefaultOutput => double.MaxValue;

        public string Unit => model.Unit;

        [Range(0, double.MaxValue)]
        public double DefaultOutput
        {
            get { return this.defaultOutput; }
            set
            {
                // Same 10-place rounding and write-through as the distance variant; only a failed
                // Validate raises a notification here.
                this.defaultOutput = Math.Round(value, 10);
                this.model.DefaultOutput = defaultOutput;
                if (!Validate(() => DefaultOutput))
                {
                    OnNotifyPropertyChanged(() => DefaultOutput);
                }
            }
        }

        public bool IsShown
        {
            get { return this.isShown; }
            set
            {
                this.isShown = value;
                OnNotifyPropertyChanged("IsShown");
            }
        }
    }

    /// <summary>
    /// Edits the optional shift value; a null Value means no shift, which Model reports as null
    /// even though the wrapped entity still exists.
    /// </summary>
    public class ChannelConfigurationTypeShiftViewModel
        : ObservableEntity
    {
        private ChannelConfigurationTypeShift model;
        /// <summary>
        /// Null when no entity was given or the value was cleared; the entity's Value cannot hold
        /// null, so this field carries the no-value state.
        /// </summary>
        private double? value;
        public ChannelConfigurationTypeShiftViewModel(ChannelConfigurationTypeShift model, int hierarchyLevel)
            : base(hierarchyLevel)
        {
            if (model != null)
            {
                this.value = model.Value;
            }
            this.model = model ?? new ChannelConfigurationTypeShift();
            // Re-raises every entity property change under the same name on this view model.
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
        }

        public ChannelConfigurationTypeShift Model
        {
            get
            {
                // Returning null here is what lets the channel's Model getter drop the shift once
                // the value is cleared.
                if (value == null)
                {
                    return null;
                }
                return this.model;
            }
        }

        public string Unit => model.Unit;

        public double? Value
        {
            get { return this.value; }
            // Inside this setter value is the parameter and the field is this.value; non-null
            // input is rounded to 12 decimals, e.g. 1.0000000000004 becomes 1.0.
            set
            {
                if (value != null)
                {
                    this.value = Math.Round(value.Value, 12);
                }
                else
                {
                    this.value = value;
                }
                // A cleared value is stored in the entity as 0, while Model returns null for it.
                model.Value = this.value.GetValueOrDefault();
                // Validation is skipped for a cleared value.
                if (value != null)
                {
                    Validate(() => Value);
                }
            }
        }

        /// <summary>
        /// Unlike DefaultOutput the shift may be negative; these bounds span the whole double
        /// range.
        /// </summary>
        public double MaxValue => double.MaxValue;

        public double MinValue => double.MinValue;
    }

    /// <summary>
    /// Owns the shift, radius-factor and velocity-factor child view models and the
    /// ChannelTypeViewModel that marks the channel active.
    /// </summary>
    public abstract class ChannelConfigurationViewModelBase
        : ObservableEntity
    {
        /// <summary>
        /// Each base handler fills one argument position and leaves the other two null.
        /// </summary>
        protected abstract void OnPropertyChanged(ChannelConfigurationTypeShift shift, CharacteristicCurveRadiusFactorType radiusFactor, CharacteristicCurveVelocityFactorType velocityFactor);
        private bool isDefined;
        private ChannelConfigurationTypeShiftViewModel shift;
        private CharacteristicCurveRadiusFactorTypeViewModel radiusFactor;
        private CharacteristicCurveVelocityFactorTypeViewModel velocityFactor;

        /// <summary>
        /// IsActive is set before IsDefined so the IsDefined setter can reach it; the isDefined
        /// field starts false, so passing false raises nothing.
        /// </summary>
        public ChannelConfigurationViewModelBase(ChannelTypeViewModel isActive, string title,
            string objectPath, bool isDefined, int hierarchyLevel) : base(objectPath, hierarchyLevel)
        {
            this.IsActive = isActive;
            Title = title;
            IsDefined = isDefined;
        }

        protected void Init(ChannelConfigurationTypeShift shift, CharacteristicCurveRadiusFactorType radiusFactor, CharacteristicCurveVelocityFactorType velocityFactor)
        {
            // Children sit one hierarchy level below this view model.
            this.shift = new ChannelConfigurationTypeShiftViewModel(shift, this.hierarchyLevel + 1);
            this.radiusFactor = new CharacteristicCurveRadiusFactorTypeViewModel(radiusFactor, this.hierarchyLevel + 1);
            this.velocityFactor = new CharacteristicCurveVelocityFactorTypeViewModel(velocityFactor, this.hierarchyLevel + 1);
            this.radiusFactor.PropertyChanged += this.RadiusFactor_PropertyChanged;
            this.velocityFactor.PropertyChanged += this.VelocityFactor_PropertyChanged;
            this.shift.PropertyChanged += this.Shift_PropertyChanged;
            // IsActive must already be set, which the constructor ensures; its selection changes
            // are re-raised as an IsActive change.
            this.IsActive.PropertyChanged += this.IsActive_PropertyChanged;

            // Only activate channel functionality, if channel is defined
            if (!IsDefined)
            {
                IsActive.IsSelected = false;
            }
        }

        public string Title { get; set; }

        public string IsActiveTooltip =>
            "Defines which outputs (analog outputs, spot distance and laser signals) are adapted (based on radius and velocity) automatically via channels.";

        private void IsActive_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnNotifyPropertyChanged(() => IsActive);
        }

        public bool IsDefined
        {
            get { return this.isDefined; }
            set
            {
                // Acts only on a real change, so repeated assignments of the same value neither
                // deselect nor notify.
                if (this.isDefined != value)
                {
                    this.isDefined = value;
                    if (!value)
                    {
                        // Only activate channel functionality, if channel is defined
                        IsActive.IsSelected = false;
                    }
                    OnNotifyPropertyChanged(() => IsDefined);
                }
            }
        }
        public ChannelConfigurationTypeShiftViewModel Shift => shift;

        /// <summary>
        /// A null name means the shift changed as a whole: its entity goes to the subclass and
        /// Shift is announced; named changes are re-raised under the child's name, as if they came
        /// from this view model.
        /// </summary>
        private void Shift_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == null)
            {
                OnPropertyChanged(this.shift.Model, null, null);
                this.OnNotifyPropertyChanged(() => Shift);
            }
            else
            {
                OnNotifyPropertyChanged(e.PropertyName);
            }
        }

        public ChannelTypeViewModel IsActive { get; private set; }
        public CharacteristicCurveRadiusFactorTypeViewModel RadiusFactor => radiusFactor;

        public CharacteristicCurveVelocityFactorTypeViewModel VelocityFactor => velocityFactor;

        private void VelocityFactor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == null)
            {
                this.OnPropertyChanged(null, null, this.velocityFactor.Model);
                this.OnNotifyPropertyChanged(() => VelocityFactor);
            }
            else
            {
                OnNotifyPropertyChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// Same pattern as the shift handler; a null name is what EditPoints in the radius view
        /// model passes after its dialog is confirmed.
        /// </summary>
        private void RadiusFactor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == null)
            {
                this.OnPropertyChanged(null, this.radiusFactor.Model, null);
                this.OnNotifyPropertyChanged(() => RadiusFactor);
            }
            else
            {
                OnNotifyPropertyChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// Validates this object first, then each child in turn.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            this.radiusFactor.Validate();
            this.velocityFactor.Validate();
            this.shift.Validate();
        }

        public override bool IsValid()
        {
            // An undefined channel counts as valid whatever its children hold.
            if (!IsDefined)
            {
                return true;
            }
            return base.IsValid();
        }
    }

    /// <summary>
    /// Holds one ChannelType and whether it is selected; the configuration view models take it as
    /// IsActive.
    /// </summary>
    public class ChannelTypeViewModel
        : ObservableEntity
    {
        private ChannelType channelType;
        private bool isSelected;

        public ChannelTypeViewModel(ChannelType channelType, bool isSelected, int hierarchyLevel)
            : base(hierarchyLevel)
        {
            this.channelType = channelType;
            this.isSelected = isSelected;
        }

        public ChannelType ChannelType => this.channelType;

        public string Name => channelType.ToString();

        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                // Notifies only on a real change, so the base's IsActive forwarding fires once per
                // toggle.
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    OnNotifyPropertyChanged(() => IsSelected);
                }
            }
        }
    }
}
