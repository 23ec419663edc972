/*
 * Wraps the laser configuration entity as the root, at hierarchy level 0, of child view models for
 * port settings, output and standby pulses, two durations, control flags and automatic laser
 * control. Each Has* flag reads presence from the entity field, and its setter attaches or
 * detaches the cached child's entity. The constructor builds children for present sections,
 * switches four sections on, runs UpdateModel once and then hooks the two duration children, whose
 * value changes set their own presence. GetError, Validate, IsValid and UpdateModel visit only
 * present sections, plus automatic laser control, which is always there.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using Solsalix.SyncAxisConfig.Model.Entities;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class LaserConfigTypeViewModel : Mvvm.ObservableEntity
    {
        /// <summary>
        /// The wrapped entity; never null after construction.
        /// </summary>
        private LaserConfigType model;

        #region PulseTab
        /// <summary>
        /// Show* fields hold only expand state for the view, are not written to the entity and are
        /// copied between instances by ResetState; each sits beside the cached child of its
        /// section.
        /// </summary>
        private bool showLaserPortCfg;  private LaserPortsConfigTypeViewModel laserPortCfg;
        private bool showLaserOutput;   private PulseConfigTypeViewModel laserOutput;
        private bool showLaserStandby;  private PulseConfigTypeViewModel laserStandby;
        /// <summary>
        /// Duration children are created on demand by their getters, so they exist even when their
        /// section is absent from the entity.
        /// </summary>
        private DurationViewModel qSwitchDelay;
        private DurationViewModel fPulseKillerLength;
        #endregion

        private bool showLaserControlFlags;
        private LaserControlFlagsTypeViewModel laserControlFlags;

        /// <summary>
        /// Set in the constructor and never reassigned, so never null.
        /// </summary>
        private LaserConfigTypeAutomaticLaserControlViewModel automaticLaserControl;

        public LaserConfigTypeViewModel(LaserConfigType model, string objectPath) : base(objectPath, 0)
        {
            this.model = model ?? new LaserConfigType();
            // Automatic laser control is always built, around a new entity when the model has
            // none.
            this.automaticLaserControl = new LaserConfigTypeAutomaticLaserControlViewModel(this.model.AutomaticLaserControl ?? new LaserConfigTypeAutomaticLaserControl(), this.CreateObjectPath(nameof(AutomaticLaserControl)), hierarchyLevel + 1);

            // Only sections present in the entity get a child here; the others are created later
            // by the Has* setters or the duration getters.
            if (this.model.LaserPortCfg != null)
                this.laserPortCfg = new LaserPortsConfigTypeViewModel(this.model.LaserPortCfg, this.CreateObjectPath(nameof(LaserPortCfg)), hierarchyLevel + 1);
            if (this.model.LaserOutput != null)
                this.laserOutput = new PulseConfigTypeViewModel(this.model.LaserOutput, this.CreateObjectPath(nameof(LaserOutput)), hierarchyLevel + 1);
            if (this.model.LaserStandby != null)
                this.laserStandby = new PulseConfigTypeViewModel(this.model.LaserStandby, this.CreateObjectPath(nameof(LaserStandby)), hierarchyLevel + 1);
            if (this.model.QSwitchDelay != null)
                this.qSwitchDelay = new DurationViewModel(this.model.QSwitchDelay, hierarchyLevel + 1);
            if (this.model.FPulseKillerLength != null)
                this.fPulseKillerLength = new DurationViewModel(this.model.FPulseKillerLength, hierarchyLevel + 1);
            if (this.model.LaserControlFlags != null)
                this.laserControlFlags = new LaserControlFlagsTypeViewModel(this.model.LaserControlFlags, this.CreateObjectPath(nameof(LaserControlFlags)), hierarchyLevel + 1);

            // By default: All sections open
            HasLaserOutput = true;
            HasLaserStandby = true;
            HasLaserControlFlags = true;
            // For a section the entity lacks, each of these setters creates a child and attaches
            // its entity, so constructing this object changes the wrapped entity.
            HasLaserPortCfg = true;

            // Forwards each entity change under its own name.
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);

            // One UpdateModel pass makes the entity reflect every present child and automatic
            // laser control right after construction.
            UpdateModel();

            // Reading these properties creates the duration children if the entity had no such
            // section, so both handlers always attach.
            this.QSwitchDelay.PropertyChanged += QSwitchDelay_PropertyChanged;
            this.FPulseKillerLength.PropertyChanged += FPulseKillerLength_PropertyChanged;
        }

        /// <summary>
        /// Any change on the duration child sets presence from its value: a value attaches the
        /// section, a null value detaches it. Clearing the value sets HasFPulseKillerLength to
        /// false.
        /// </summary>
        private void FPulseKillerLength_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var duration = sender as DurationViewModel;
            if (duration != null)
                this.HasFPulseKillerLength = duration.Value.HasValue;
        }

        /// <summary>
        /// Same rule as for the pulse killer length: the duration's value decides whether
        /// QSwitchDelay is present.
        /// </summary>
        private void QSwitchDelay_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var duration = sender as DurationViewModel;
            if (duration != null)
                this.HasQSwitchDelay = duration.Value.HasValue;
        }

        public LaserConfigType Model { get { return this.model; } }

        /// <summary>
        /// Copies only the expand state and recurses into automatic laser control; section data and
        /// Has* flags stay as they are. A null other throws on its first read.
        /// </summary>
        public void ResetState(LaserConfigTypeViewModel other)
        {
            ShowLaserControlFlags = other.ShowLaserControlFlags;
            ShowLaserOutput = other.ShowLaserOutput;
            ShowLaserPortCfg = other.ShowLaserPortCfg;
            ShowLaserStandby = other.ShowLaserStandby;

            this.automaticLaserControl.ResetState(other.AutomaticLaserControl);
        }

        public override void UpdateModel()
        {
            base.UpdateModel();
            this.automaticLaserControl.UpdateModel();
            // Assigns LaserMode to itself: the getter parses the entity text and the setter writes
            // it back and validates. "3" stays "3", while "abc" parses to null and the entity gets
            // null.
            this.LaserMode = LaserMode;
            // Each present section refreshes its child and writes the child's entity back; absent
            // sections stay null in the entity.
            if (this.HasLaserPortCfg)
            {
                laserPortCfg.UpdateModel();
                model.LaserPortCfg = laserPortCfg.Model;
            }
            if (this.HasLaserOutput)
            {
                laserOutput.UpdateModel();
                model.LaserOutput = laserOutput.Model;
            }
            if (this.HasLaserStandby)
            {
                laserStandby.UpdateModel();
                model.LaserStandby = laserStandby.Model;
            }
            if (this.HasQSwitchDelay)
            {
                qSwitchDelay.UpdateModel();
                model.QSwitchDelay = qSwitchDelay.Model;
            }
            if (this.HasFPulseKillerLength)
            {
                // Goes through the getter, which returns the same instance as the field since the
                // constructor has already created it.
                FPulseKillerLength.UpdateModel();
                model.FPulseKillerLength = fPulseKillerLength.Model;
            }
            if (this.HasLaserControlFlags)
            {
                laserControlFlags.UpdateModel();
                model.LaserControlFlags = laserControlFlags.Model;
            }
            // Automatic laser control is written back unconditionally.
            model.AutomaticLaserControl = this.AutomaticLaserControl.Model;
        }

        /// <summary>
        /// Each present section adds its errors under its own name, as Validate and IsValid check
        /// them.
        /// </summary>
        public override string GetError()
        {
            var ret = new StringBuilder();
            ret.Append(MakeErrorString());
            if (this.HasLaserPortCfg)
                ret.Append(MakeErrorString(nameof(LaserPortCfg), laserPortCfg.GetError()));
            if (this.HasLaserOutput)
                ret.Append(MakeErrorString(nameof(LaserOutput), laserOutput.GetError()));
            if (this.HasLaserStandby)
                ret.Append(MakeErrorString(nameof(LaserStandby), laserStandby.GetError()));
            if (this.HasQSwitchDelay)
                ret.Append(MakeErrorString(nameof(QSwitchDelay), qSwitchDelay.GetError()));
            if (this.HasFPulseKillerLength)
                ret.Append(MakeErrorString(nameof(FPulseKillerLength), fPulseKillerLength.GetError()));
            if (this.HasLaserControlFlags)
                ret.Append(MakeErrorString(nameof(LaserControlFlags), laserControlFlags.GetError()));
            // Automatic laser control is always included, under a readable label instead of its
            // property name.
            ret.Append(MakeErrorString("Automatic Laser Channels", automaticLaserControl.GetError()));
            return ret.ToString();
        }

        public override void Validate()
        {
            // Children validate before the base, and automatic laser control's entity is
            // reattached before base.Validate runs.
            this.AutomaticLaserControl.Validate();
            if (this.HasLaserPortCfg)
                laserPortCfg.Validate();
            if (this.HasLaserOutput)
                laserOutput.Validate();
            if (this.HasLaserStandby)
                laserStandby.Validate();
            if (this.HasQSwitchDelay)
                qSwitchDelay.Validate();
            if (this.HasFPulseKillerLength)
                fPulseKillerLength.Validate();
            if (this.HasLaserControlFlags)
                laserControlFlags.Validate();
            model.AutomaticLaserControl = this.AutomaticLaserControl.Model;
            base.Validate();
        }
        
        public override bool IsValid()
        {
            // Stops at the first failure: base, then automatic laser control, then each present
            // section.
            if (!base.IsValid())
                return false;
            if (!this.AutomaticLaserControl.IsValid())
                return false;
            if (this.HasLaserPortCfg && !laserPortCfg.IsValid())
                return false;
            if (this.HasLaserOutput && !laserOutput.IsValid())
                return false;
            if (this.HasLaserStandby && !laserStandby.IsValid())
                return false;
            if (this.HasQSwitchDelay && !qSwitchDelay.IsValid())
                return false;
            if (this.HasFPulseKillerLength && !fPulseKillerLength.IsValid())
                return false;
            if (this.HasLaserControlFlags && !laserControlFlags.IsValid())
                return false;

            return true;
        }

        /// <summary>
        /// Stored in the entity as text. The getter returns null for missing or non-integer text,
        /// and Range limits valid values to 0 through 6; setting 7 still stores "7" and records a
        /// range error.
        /// </summary>
        [Range(0, 6)]
        public int? LaserMode
        {
            get
            {
                int ret;
                if (Int32.TryParse(this.model.LaserMode, out ret))
                    return ret;
                return null;
            }
            set
            {
                this.model.LaserMode = value == null ? null : value.ToString();

                Validate(() => this.LaserMode);
            }
        }

        public bool ShowLaserPortCfg
        {
            get { return this.showLaserPortCfg; }
            set { this.showLaserPortCfg = value; OnNotifyPropertyChanged(nameof(ShowLaserPortCfg)); }
        }
        public bool HasLaserPortCfg
        {
            get { return this.model.LaserPortCfg != null; }
            set
            {
                // Assigning the current state does nothing and raises no notifications.
                if (value != this.HasLaserPortCfg)
                {
                    if (value == true)
                    {
                        // Reuses the cached child when there is one, then attaches its entity.
                        if (this.laserPortCfg == null)
                            this.laserPortCfg = new LaserPortsConfigTypeViewModel(this.model.LaserPortCfg, this.CreateObjectPath(nameof(LaserPortCfg)), hierarchyLevel + 1);
                        this.model.LaserPortCfg = this.laserPortCfg.Model;
                    }
                    else
                        this.model.LaserPortCfg = null;

                    // Both are announced because the section getter returns null whenever the flag
                    // is false.
                    OnNotifyPropertyChanged(nameof(HasLaserPortCfg));
                    OnNotifyPropertyChanged(nameof(LaserPortCfg));
                }
            }
        }
        public LaserPortsConfigTypeViewModel LaserPortCfg
        {
            get
            {
                // Hides the cached child while the section is off.
                if (!this.HasLaserPortCfg)
                    return null;
                return this.laserPortCfg;
            }
        }

        public bool ShowLaserOutput
        {
            get { return this.showLaserOutput; }
            set { this.showLaserOutput = value; OnNotifyPropertyChanged(nameof(ShowLaserOutput)); }
        }
        public bool HasLaserOutput
        {
            get { return this.model.LaserOutput != null; }
            set
            {
                if (value != this.HasLaserOutput)
                {
                    if (value == true)
                    {
                        // Creates the child on first enable around a new empty pulse entity.
                        if (this.laserOutput == null)
                            this.laserOutput = new PulseConfigTypeViewModel(this.model.LaserOutput ?? new PulseConfigType(), this.CreateObjectPath(nameof(LaserOutput)), hierarchyLevel + 1);
                        this.model.LaserOutput = this.laserOutput.Model;
                    }
                    else
                        this.model.LaserOutput = null;

                    // Announces the section too, since LaserOutput turns null or non-null with
                    // this flag.
                    OnNotifyPropertyChanged(nameof(HasLaserOutput));
                    OnNotifyPropertyChanged(nameof(LaserOutput));
                }
            }
        }

        public PulseConfigTypeViewModel LaserOutput
        {
            get
            {
                if (!this.HasLaserOutput)
                    return null;
                return this.laserOutput;
            }
        }

        public bool ShowLaserStandby
        {
            get { return this.showLaserStandby; }
            set { this.showLaserStandby = value; OnNotifyPropertyChanged(nameof(ShowLaserStandby)); }
        }
        public bool HasLaserStandby
        {
            get { return this.model.LaserStandby != null; }
            set
            {
                if (value != this.HasLaserStandby)
                {
                    if (value == true)
                    {
                        // Same lazy creation as the output pulse, with its own child and path.
                        if (this.laserStandby == null)
                            this.laserStandby = new PulseConfigTypeViewModel(this.model.LaserStandby ?? new PulseConfigType(), this.CreateObjectPath(nameof(LaserStandby)), hierarchyLevel + 1);
                        this.model.LaserStandby = this.laserStandby.Model;
                    }
                    else
                        this.model.LaserStandby = null;

                    OnNotifyPropertyChanged(nameof(HasLaserStandby));
                    OnNotifyPropertyChanged(nameof(LaserStandby));
                }
            }
        }

        public PulseConfigTypeViewModel LaserStandby
        {
            get
            {
                // Returns null while the standby section is absent, even if a child is cached.
                if (!this.HasLaserStandby)
                    return null;
                return this.laserStandby;
            }
        }

        public bool HasQSwitchDelay
        {
            get { return this.model.QSwitchDelay != null; }
            set
            {
                if (value != this.HasQSwitchDelay)
                {
                    if (value == true)
                    {
                        // Unlike the other sections, enabling reads through the QSwitchDelay
                        // getter, which creates the child when missing.
                        this.model.QSwitchDelay = this.QSwitchDelay.Model;
                    }
                    else
                        this.model.QSwitchDelay = null;

                    OnNotifyPropertyChanged(nameof(HasQSwitchDelay));
                    OnNotifyPropertyChanged(nameof(QSwitchDelay));
                }
            }
        }

        /// <summary>
        /// Never returns null, even while the section is absent: the child is created on first
        /// read, around a new Duration if needed, so the view always has an object to edit and its
        /// handler can switch the section back on.
        /// </summary>
        public DurationViewModel QSwitchDelay
        {
            get
            {
                if (this.qSwitchDelay == null)
                    this.qSwitchDelay = new DurationViewModel(this.model.QSwitchDelay ?? new Duration(), hierarchyLevel + 1);
                return this.qSwitchDelay;
            }
        }

        public bool HasFPulseKillerLength
        {
            get { return this.model.FPulseKillerLength != null; }
            set
            {
                if (value != this.HasFPulseKillerLength)
                {
                    if (value == true)
                    {
                        // Enabling reads through the getter, which creates the child when missing.
                        this.model.FPulseKillerLength = this.FPulseKillerLength.Model;
                    }
                    else
                        this.model.FPulseKillerLength = null;

                    OnNotifyPropertyChanged(nameof(HasFPulseKillerLength));
                    OnNotifyPropertyChanged(nameof(FPulseKillerLength));
                }
            }
        }

        /// <summary>
        /// Same on-demand creation as QSwitchDelay; never null.
        /// </summary>
        public DurationViewModel FPulseKillerLength
        {
            get
            {
                if (this.fPulseKillerLength == null)
                    this.fPulseKillerLength = new DurationViewModel(this.model.FPulseKillerLength ?? new Duration(), hierarchyLevel + 1);
                return this.fPulseKillerLength;
            }
        }

        public bool ShowLaserControlFlags
        {
            get { return this.showLaserControlFlags; }
            set { this.showLaserControlFlags = value; OnNotifyPropertyChanged(nameof(ShowLaserControlFlags)); }
        }
        public bool HasLaserControlFlags
        {
            get { return this.model.LaserControlFlags != null; }
            set
            {
                if (value != this.HasLaserControlFlags)
                {
                    if (value == true)
                    {
                        // Reuses the cached child or builds one around a new empty flags entity.
                        if (this.laserControlFlags == null)
                            this.laserControlFlags = new LaserControlFlagsTypeViewModel(this.model.LaserControlFlags ?? new LaserControlFlagsType(), this.CreateObjectPath(nameof(LaserControlFlags)), hierarchyLevel + 1);
                        this.model.LaserControlFlags = this.laserControlFlags.Model;
                    }
                    else
                        this.model.LaserControlFlags = null;

                    OnNotifyPropertyChanged(nameof(HasLaserControlFlags));
                    OnNotifyPropertyChanged(nameof(LaserControlFlags));
                }
            }
        }

        public LaserControlFlagsTypeViewModel LaserControlFlags
        {
            get
            {
                if (!this.HasLaserControlFlags)
                    return null;
                return this.laserControlFlags;
            }
        }

        /// <summary>
        /// Built in the constructor; never null.
        /// </summary>
        public LaserConfigTypeAutomaticLaserControlViewModel AutomaticLaserControl
        {
            get { return this.automaticLaserControl; }
        }
    }
}
