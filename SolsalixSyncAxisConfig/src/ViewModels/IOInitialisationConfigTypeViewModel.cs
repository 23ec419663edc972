/*
 * Wraps an IO initialisation configuration entity for binding, exposing three optional sections
 * (default outputs and two command sequences) as child view models. The Has* flags read presence
 * from the entity field, so the entity decides whether a section is shown, checked or saved; the
 * cached child only holds the data. GetError, IsValid and UpdateModel visit only present sections,
 * and UpdateModel also drops a sequence whose commands all lack a command type. Property changes
 * on the entity are raised again on this object under the same name.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using System.Linq;
using System.Text;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class IOInitialisationConfigTypeViewModel : Mvvm.ObservableEntity
    {
        /// <summary>
        /// The wrapped entity; never null after construction, because a missing one is replaced by
        /// a new instance.
        /// </summary>
        private IOInitialisationConfigType model;
        /// <summary>
        /// Cached children. They outlive their section: switching a Has* flag off nulls only the
        /// entity field, so switching it back on reattaches the same child with its earlier edits.
        /// </summary>
        private IOInitialisationConfigTypeDefaultOutputsViewModel defaultOutputs;
        private RtcCommandSeqTypeViewModel laserInitSequence;
        private RtcCommandSeqTypeViewModel laserShutdownSequence;

        public IOInitialisationConfigTypeViewModel(IOInitialisationConfigType model, string objectPath, int hierarchyLevel) : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new IOInitialisationConfigType();

            // Children are built only for sections the entity already has; absent ones are created
            // later by the matching Has* setter. Each child gets a path derived from the property
            // name and sits one hierarchy level deeper.
            if (this.model.LaserInitSequence != null)
                this.laserInitSequence = new RtcCommandSeqTypeViewModel(this.model.LaserInitSequence, this.CreateObjectPath(nameof(LaserInitSequence)), hierarchyLevel + 1);
            if (this.model.LaserShutdownSequence != null)
                this.laserShutdownSequence = new RtcCommandSeqTypeViewModel(this.model.LaserShutdownSequence, this.CreateObjectPath(nameof(LaserShutdownSequence)), hierarchyLevel + 1);
            if (this.model.DefaultOutputs != null)
                this.defaultOutputs = new IOInitialisationConfigTypeDefaultOutputsViewModel(this.model.DefaultOutputs, this.CreateObjectPath(nameof(DefaultOutputs)), hierarchyLevel + 1);

            // Forwards each entity change under its own name, so bindings to same-named properties
            // here refresh.
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
        }

        public void ResetState(IOInitialisationConfigTypeViewModel other)
        {
        }

        /// <summary>
        /// Starts with this object's own errors, then adds one entry per present section labelled
        /// with its property name; absent sections add nothing.
        /// </summary>
        public override string GetError()
        {
            var ret = new StringBuilder();
            ret.Append(MakeErrorString());
            if (this.HasDefaultOutputs)
                ret.Append(MakeErrorString(nameof(DefaultOutputs), defaultOutputs.GetError()));
            if (this.HasLaserInitSequence)
                ret.Append(MakeErrorString(nameof(LaserInitSequence), laserInitSequence.GetError()));
            if (this.HasLaserShutdownSequence)
                ret.Append(MakeErrorString(nameof(LaserShutdownSequence), laserShutdownSequence.GetError()));
            return ret.ToString();
        }


        public override void UpdateModel()
        {
            // The base update runs before any section is written back.
            base.UpdateModel();
            if (this.HasDefaultOutputs)
            {
                this.defaultOutputs.UpdateModel();
                // Reattaches the child's entity after the child has refreshed it, so the section
                // points at the child's current entity.
                this.model.DefaultOutputs = this.defaultOutputs.Model;
            }
            if (this.HasLaserInitSequence)
            {
                // A sequence is kept only if at least one command has a command type. For example,
                // two commands whose CommandType is null give Any false, so the setter removes the
                // section from the entity and raises its change notifications.
                if (this.laserInitSequence.Commands.Any(x => x.CommandType != null))
                {
                    this.laserInitSequence.UpdateModel();
                    this.model.LaserInitSequence = laserInitSequence.Model;
                }
                else
                {
                    HasLaserInitSequence = false;
                }
            }
            if (this.HasLaserShutdownSequence)
            {
                // Same rule for the shutdown sequence; the public getter returns the cached child
                // here because the section was just found present.
                if (this.LaserShutdownSequence.Commands.Any(x => x.CommandType != null))
                {
                    this.laserShutdownSequence.UpdateModel();
                    this.model.LaserShutdownSequence = laserShutdownSequence.Model;
                }
                else
                {
                    HasLaserShutdownSequence = false;
                }
            }
        }

        /// <summary>
        /// Stops at the first failure: base first, then each present section in the same order
        /// GetError uses.
        /// </summary>
        public override bool IsValid()
        {
            if (!base.IsValid())
                return false;
            if (this.HasDefaultOutputs && !this.defaultOutputs.IsValid())
                return false;
            if (this.HasLaserInitSequence && !this.laserInitSequence.IsValid())
                return false;
            if (this.HasLaserShutdownSequence && !this.laserShutdownSequence.IsValid())
                return false;
            return true;
        }


        public IOInitialisationConfigType Model { get { return this.model; } }

        public bool HasDefaultOutputs
        {
            // Presence comes from the entity field alone, not from whether a child is cached.
            get { return this.model.DefaultOutputs != null; }
            set
            {
                // Assigning the current state does nothing and raises no notifications.
                if (value != this.HasDefaultOutputs)
                {
                    if (value == true)
                    {
                        // Reuses the cached child when there is one, otherwise builds one around a
                        // new empty entity; the literal "DefaultOutputs" gives the same path the
                        // constructor builds with nameof.
                        if (this.defaultOutputs == null)
                            this.defaultOutputs = new IOInitialisationConfigTypeDefaultOutputsViewModel(this.model.DefaultOutputs ?? new IOInitialisationConfigTypeDefaultOutputs(), this.CreateObjectPath("DefaultOutputs"), hierarchyLevel + 1);
                        this.model.DefaultOutputs = this.defaultOutputs.Model;
                    }
                    else
                        this.model.DefaultOutputs = null;

                    // Both the flag and the section are announced, because the section getter
                    // returns null whenever the flag is false.
                    OnNotifyPropertyChanged(nameof(HasDefaultOutputs));
                    OnNotifyPropertyChanged(nameof(DefaultOutputs));
                }
            }
        }

        public IOInitialisationConfigTypeDefaultOutputsViewModel DefaultOutputs
        {
            get
            {
                // Hides the cached child while the section is off, so bindings see null instead of
                // the kept data.
                if (!this.HasDefaultOutputs)
                    return null;
                return this.defaultOutputs;
            }
        }

        public bool HasLaserInitSequence
        {
            get { return this.model.LaserInitSequence != null; }
            set
            {
                if (value != this.HasLaserInitSequence)
                {
                    if (value == true)
                    {
                        // Same lazy creation and reuse as HasDefaultOutputs, around a new empty
                        // command sequence on first enable.
                        if (this.laserInitSequence == null)
                            this.laserInitSequence = new RtcCommandSeqTypeViewModel(this.model.LaserInitSequence ?? new RtcCommandSeqType(), this.CreateObjectPath(nameof(LaserInitSequence)), hierarchyLevel + 1);
                        this.model.LaserInitSequence = this.laserInitSequence.Model;
                    }
                    else
                        this.model.LaserInitSequence = null;

                    // Announces the section too, since LaserInitSequence turns null or non-null
                    // with this flag.
                    OnNotifyPropertyChanged(nameof(HasLaserInitSequence));
                    OnNotifyPropertyChanged(nameof(LaserInitSequence));
                }
            }
        }

        public RtcCommandSeqTypeViewModel LaserInitSequence
        {
            get
            {
                if (!this.HasLaserInitSequence)
                    return null;
                return this.laserInitSequence;
            }
        }

        public bool HasLaserShutdownSequence
        {
            get { return this.model.LaserShutdownSequence != null; }
            set
            {
                if (value != this.HasLaserShutdownSequence)
                {
                    if (value == true)
                    {
                        // Same lazy creation and reuse pattern for the shutdown sequence.
                        if (this.laserShutdownSequence == null)
                            this.laserShutdownSequence = new RtcCommandSeqTypeViewModel(this.model.LaserShutdownSequence ?? new RtcCommandSeqType(), this.CreateObjectPath(nameof(LaserShutdownSequence)), hierarchyLevel + 1);
                        this.model.LaserShutdownSequence = this.laserShutdownSequence.Model;
                    }
                    else
                        this.model.LaserShutdownSequence = null;

                    // Announces the section too, since LaserShutdownSequence turns null or
                    // non-null with this flag.
                    OnNotifyPropertyChanged(nameof(HasLaserShutdownSequence));
                    OnNotifyPropertyChanged(nameof(LaserShutdownSequence));
                }
            }
        }

        public RtcCommandSeqTypeViewModel LaserShutdownSequence
        {
            get
            {
                // Returns null while the shutdown section is absent, even if a child is cached.
                if (!this.HasLaserShutdownSequence)
                    return null;
                return this.laserShutdownSequence;
            }
        }

    }
}
