/*
 * Wraps configuration entities in bindable view models for an IP address list, a trajectory
 * configuration, a transformation with matrix and offset, and a velocity. Each view model holds
 * its entity and writes user edits straight into it. Optional parts are switched by Has… flags
 * that either set the entity's reference to a child view model's Model or set it to null.
 * Composite view models pass GetError, UpdateModel, Validate and IsValid on to the children that
 * are currently attached, so their results depend on which flags are set.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows.Input;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// Keeps a sorted copy of the address strings and mirrors it into model.IPAddress. A text entry
    /// buffer and two relay commands feed that list.
    /// </summary>
    public class IPListTypeViewModel : ObservableEntity
    {
        private IPListType model;
        private string currentIpAddress;
        /// <summary>
        /// Sorted working list that binding reads. The model array gets the same entries with blank
        /// ones removed.
        /// </summary>
        private List<string> ipAdresses = new List<string>();


        #region constructors

        public IPListTypeViewModel(IPListType model, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new IPListType();
            // Going through the setter sorts the incoming addresses and writes them back when the
            // model array was null or unsorted, so a null array becomes an empty one.
            this.IPAddresses = this.model.IPAddress ?? new String[] { };
        }
        #endregion constructors

        #region event handler

        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Re-raises the model's property name as a change on this view model; a null event
            // argument passes a null name.
            OnNotifyPropertyChanged(e?.PropertyName);
        }

        #endregion event handler

        #region Model access

        public IPListType Model { get { return model; } }

        #endregion Model access

        #region properties
        public IEnumerable<string> IPAddresses
        {
            get { return ipAdresses; }
            set
            {
                ipAdresses = (value ?? new String[] { }).OrderBy(x => x).ToList();
                // The model is rewritten and a notification raised only when its array is null or
                // differs from the new sorted list.
                if(model.IPAddress == null || !Enumerable.SequenceEqual(model.IPAddress, this.IPAddresses))
                {
                    model.IPAddress = ipAdresses.Where(x => !String.IsNullOrWhiteSpace(x)).ToArray();
                    OnNotifyPropertyChanged(() => IPAddresses);
                }
            }
        }
        /// <summary>
        /// Only the first matching entry is removed; a null or unknown address does nothing. The
        /// shortened list goes through the setter, so it is re-sorted and change notification
        /// fires.
        /// </summary>
        public void RemoveIpAddress(String address)
        {
            if (address != null && ipAdresses.Contains(address))
            {
                var remaining = ipAdresses.ToList();
                remaining.Remove(address);
                this.IPAddresses = remaining;
                // Writes the list again, blanks dropped as in the setter.
                model.IPAddress = ipAdresses.Where(x => !String.IsNullOrWhiteSpace(x)).ToArray();
            }
        }
        #endregion properties

        #region IP Address Commands
        private RelayCommand appendIpCommand;
        private RelayCommand removeIpCommand;

        /// <summary>
        /// Union and Distinct keep an address from appearing twice. Clearing the entry box
        /// afterwards also re-queries command availability through the CurrentIpAddress setter.
        /// </summary>
        private void AddIpAddress(object parameter)
        {
            var newAddress = CurrentIpAddress;

            // This path checks only the attribute, not the dot count that CanAddIpAddress adds.
            if(newAddress != null && new IPAddressAttribute().IsValid(newAddress))
            {
                this.IPAddresses = this.IPAddresses.Union(new[] { newAddress }).Distinct();
                CurrentIpAddress = "";
            }
        }
        public string CurrentIpAddress
        {
            get { return currentIpAddress; }
            set
            {
                if (currentIpAddress != value)
                {
                    currentIpAddress = value;
                    OnNotifyPropertyChanged(() => CurrentIpAddress);
                    // Makes WPF re-evaluate every command's CanExecute, so AppendIpCommand enables
                    // or disables as the user types.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }
        private bool CanAddIpAddress(object parameter)
        {
            var newAddress = CurrentIpAddress;
            if(newAddress != null &&
                newAddress.Count(x => x == '.') == 3 &&  
                new IPAddressAttribute().IsValid(CurrentIpAddress)
            )
            {
                return true;
            }

            return false;
        }
        public ICommand AppendIpCommand
        {
            get
            {
                // Created on first access and reused after that, so bindings always get the same
                // command instance.
                if (appendIpCommand == null)
                {
                    appendIpCommand = new RelayCommand(AddIpAddress, CanAddIpAddress);
                }
                return appendIpCommand;
            }
        }
        public ICommand RemoveIpCommand
        {
            get
            {
                if (removeIpCommand == null)
                {
                    removeIpCommand = new RelayCommand(RemoveIp);
                }
                return removeIpCommand;
            }
        }
        /// <summary>
        /// Whatever the command parameter is, its ToString text is what gets removed; a null
        /// parameter is ignored.
        /// </summary>
        private void RemoveIp(object parameter)
        {
            if (parameter != null)
            {
                RemoveIpAddress(parameter.ToString());
            }
        }
        #endregion IP Address Commands

    }
    /// <summary>
    /// Edits a trajectory configuration made of optional mark, geometry and vector-resolution
    /// parts. Each part has its own child view model and Has… flag.
    /// </summary>
    public class TrajectoryConfigTypeViewModel : ObservableEntity
    {
        private TrajectoryConfigType model;


        #region constructors

        public TrajectoryConfigTypeViewModel(TrajectoryConfigType model, string objectPath, int hierarchyLevel) : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new TrajectoryConfigType();

            // Child view models are built here only for parts the entity already has. The Has…
            // setters below create the missing ones on demand.
            if(this.model.MarkConfig != null)
            {
                markConfig = new MarkConfigTypeViewModel(this.Model.MarkConfig, CreateObjectPath(nameof(MarkConfig)));
            }
            if(this.model.GeometryConfig != null)
            {
                this.geometryConfig = new  GeometryConfigTypeViewModel(this.Model.GeometryConfig, CreateObjectPath(nameof(GeometryConfig)),hierarchyLevel+1);
            }
            if(this.model.VectorResolution != null)
            {
                this.vectorResolution = new NonZeroLengthViewModel(this.Model.VectorResolution, hierarchyLevel+1);
            }

            // Setting both flags to true attaches a freshly created mark and geometry
            // configuration when the entity lacked them. After construction, both parts are
            // therefore always present in the model.
            HasMarkConfig = true;
            HasGeometryConfig = true;
            // Reading VectorResolution lazily creates its view model even when the entity has
            // none, so the subscription always has a target.
            VectorResolution.PropertyChanged += VectorResolution_PropertyChanged;
        }
        public void ResetState(TrajectoryConfigTypeViewModel other)
        {
            
        }

        /// <summary>
        /// Makes the vector-resolution flag follow the child's IsSpecified. Specifying a value
        /// attaches the child's model to the entity, and clearing it detaches it.
        /// </summary>
        private void VectorResolution_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var resolution = sender as NonZeroLengthViewModel;
            if(resolution != null)
            {
                this.HasVectorResolution = resolution.IsSpecified;
                OnNotifyPropertyChanged(() => VectorResolution);
            }
        }
        #endregion constructors
        #region Model access

        /// <summary>
        /// Collects this object's own errors first, then the errors of each attached child labelled
        /// with its property name. Detached parts add nothing.
        /// </summary>
        public override String GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());

            if (HasMarkConfig)
                sb.Append(MakeErrorString(nameof(MarkConfig), markConfig.GetError()));
            if (HasGeometryConfig)
                sb.Append(MakeErrorString(nameof(GeometryConfig), geometryConfig.GetError()));
            if (HasVectorResolution)
                sb.Append(MakeErrorString(nameof(VectorResolution), vectorResolution.GetError()));

            return sb.ToString();
        }

        /// <summary>
        /// Each attached child updates its own entity first, and only then is that child's Model
        /// assigned back into this entity.
        /// </summary>
        public override void UpdateModel()
        {
            base.UpdateModel();
            if (HasMarkConfig)
            {
                this.markConfig.UpdateModel();
                this.model.MarkConfig = markConfig.Model;
            }
            if (HasGeometryConfig)
            {
                this.geometryConfig.UpdateModel();
                this.model.GeometryConfig = geometryConfig.Model;
            }
            if (HasVectorResolution)
            {
                this.vectorResolution.UpdateModel();
                this.model.VectorResolution = vectorResolution.Model;
            }
        }

        public override bool IsValid()
        {
            // The nested ifs act as a logical AND. A part that is not attached counts as valid.
            if (base.IsValid())
                if (!HasMarkConfig || markConfig.IsValid())
                    if (!HasGeometryConfig || geometryConfig.IsValid())
                        if (!HasVectorResolution || vectorResolution.IsValid())
                            return true;

            return false;
        }
        /// <summary>
        /// Children are validated before this object's own base validation runs. Detached parts are
        /// skipped.
        /// </summary>
        public override void Validate()
        {
            if (HasMarkConfig)
                markConfig.Validate();
            if (HasGeometryConfig)
                geometryConfig.Validate();
            if (HasVectorResolution)
                vectorResolution.Validate();
            base.Validate();

        }
        #endregion Model access

        public TrajectoryConfigType Model => model;

        #region MarkConfig

        private MarkConfigTypeViewModel markConfig;

        /// <summary>
        /// The getter reads the entity, so the flag is true exactly when a mark configuration is
        /// attached. Switching off only nulls the entity reference and keeps the child view model
        /// cached, so switching on again restores the earlier values.
        /// </summary>
        public bool HasMarkConfig
        {
            get { return (model.MarkConfig != null); }
            set
            {
                
                if (value != HasMarkConfig)
                {
                    if (value)
                    {
                        if (markConfig == null)
                        {
                            markConfig = new MarkConfigTypeViewModel((model.MarkConfig ?? MarkConfigType.CreateNew()), CreateObjectPath(nameof(MarkConfig)));
                        }
                        model.MarkConfig = markConfig.Model;
                        
                    }
                    else
                    {
                        model.MarkConfig = null;
                    }
                    OnNotifyPropertyChanged(nameof(HasMarkConfig));
                    // Raised together with the flag, because the MarkConfig getter switches
                    // between null and the child.
                    OnNotifyPropertyChanged(nameof(MarkConfig));
                }
            }
        }

        /// <summary>
        /// Returns null while detached, even though the cached child view model still exists.
        /// </summary>
        public MarkConfigTypeViewModel MarkConfig
        {
            get
            {
                if (!HasMarkConfig)
                    return null;
                return markConfig; 
            }
        }
        #endregion MarkConfig

        #region GeometryConfig
        private GeometryConfigTypeViewModel geometryConfig;

        /// <summary>
        /// Same attach and detach pattern as HasMarkConfig. A newly created child is placed one
        /// level deeper in the hierarchy.
        /// </summary>
        public bool HasGeometryConfig
        {
            get { return (model.GeometryConfig != null); }
            set
            {

                if (value != HasGeometryConfig)
                {
                    if (value)
                    {
        
                        if (geometryConfig == null)
                        {
                            geometryConfig = new GeometryConfigTypeViewModel((model.GeometryConfig ?? GeometryConfigType.CreateNew()), CreateObjectPath(nameof(GeometryConfig)), this.hierarchyLevel + 1);
                        }
                        model.GeometryConfig = geometryConfig.Model;

                    }
                    else
                    {
                        model.GeometryConfig = null;
                    }
                    OnNotifyPropertyChanged(nameof(HasGeometryConfig));
                    OnNotifyPropertyChanged(nameof(GeometryConfig));
                }
            }
        }

        public GeometryConfigTypeViewModel GeometryConfig
        {
            get
            {
                if (!HasGeometryConfig)
                    return null;
                
                return geometryConfig;
            }
        }
        #endregion geometryConfig

        #region VectorResolution

        private NonZeroLengthViewModel vectorResolution;

        /// <summary>
        /// Switching on goes through the lazy VectorResolution getter, so a child view model exists
        /// before its Model is attached.
        /// </summary>
        public bool HasVectorResolution
        {
            get { return (model.VectorResolution != null); }
            set
            {

                if (value != HasVectorResolution)
                {
                    if (value)
                    {
                        model.VectorResolution = VectorResolution.Model;
                    }
                    else
                    {
                        model.VectorResolution = null;
                    }
                    OnNotifyPropertyChanged(nameof(HasVectorResolution));
                    OnNotifyPropertyChanged(nameof(VectorResolution));
                }
                
            }
        }

        /// <summary>
        /// Built on first read from the entity's current value, which may be null, and reused after
        /// that.
        /// </summary>
        public NonZeroLengthViewModel VectorResolution
        {
            get {
                if(vectorResolution == null)
                {
                    vectorResolution = new NonZeroLengthViewModel(model.VectorResolution, hierarchyLevel + 1);
                }

                return vectorResolution; 
            }
        }
        #endregion VectorResolution
    }


    /// <summary>
    /// Exposes the X and Y offset of a transformation and writes changes directly into the entity.
    /// </summary>
    public class TransformationTypeOffsetViewModel : ObservableEntity
    {
        private TransformationTypeOffset model;

        #region constructors

        public TransformationTypeOffsetViewModel(TransformationTypeOffset model, int hierarchyLevel) : base(hierarchyLevel)
        {
            this.model = model ?? new TransformationTypeOffset();
        }

        #endregion constructors

        #region Model access

        public TransformationTypeOffset Model => model;

        public String Unit => model.Unit;

        #endregion Model access

        #region properties

        public double X
        {
            // Reads are rounded to 12 decimals, so a stored 0.30000000000000004 is shown as 0.3.
            // The setter compares against the unrounded stored value.
            get { return Math.Round(model.X,12); }
            set
            {
                if (model.X != value)
                {
                    model.X = value;
                    OnNotifyPropertyChanged(() => X);
                }
            }
        }
        public double Y
        {
            get { return Math.Round(model.Y, 12); }
            set
            {
                if (model.Y != value)
                {
                    model.Y = value;
                    OnNotifyPropertyChanged(() => Y);
                }
            }
        }
        #endregion properties
    }

    /// <summary>
    /// Edits a transformation made of a 2x2 matrix and an offset. Both child view models always
    /// exist, and the flags only decide whether the entity references them.
    /// </summary>
    public class TransformationTypeViewModel : ObservableEntity
    {
        private TransformationType model;

        #region constructors

        public TransformationTypeViewModel(TransformationType model, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new TransformationType();
            // Missing parts are replaced by new empty entities, so matrix and offset are never
            // null in this view model.
            this.offset = new TransformationTypeOffsetViewModel((this.model.Offset ?? new TransformationTypeOffset()), hierarchyLevel + 1);
            this.matrix = new DoubleMatrix2x2TypeViewModel((this.model.Matrix ?? new DoubleMatrix2x2Type()), hierarchyLevel + 1);

            // These calls attach the child entities created above, so after construction the
            // entity always has both a matrix and an offset.
            this.HasMatrix = true;
            this.HasOffset = true;

            // Forwards every entity change under the same property name, so bindings on this view
            // model refresh when the entity is changed elsewhere.
            this.model.PropertyChanged += (x, e) =>
            {
                this.OnNotifyPropertyChanged(e.PropertyName);
            };
        }
        #endregion constructors
        #region Model access

        public TransformationType Model => model;

        public override String GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());

            if (HasMatrix)
                sb.Append(MakeErrorString(nameof(Matrix), matrix.GetError()));
            if (HasOffset)
                sb.Append(MakeErrorString(nameof(Offset), offset.GetError()));

            return sb.ToString();
        }

        public override void UpdateModel()
        {
            base.UpdateModel();
            if (HasMatrix)
            {
                matrix.UpdateModel();
                model.Matrix = matrix.Model;
            }
            if (HasOffset)
            {
                offset.UpdateModel();
                model.Offset = offset.Model;
            }
        }

        /// <summary>
        /// Base and child validation run first. After that, the invertibility check is added under
        /// the Matrix key, and it runs whatever HasMatrix is.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (HasMatrix)
                matrix.Validate();
            if (HasOffset)
                offset.Validate();

            if(!model.HasInverse())
            {
                AddError(nameof(Matrix), "The Matrix is not invertible!");
            }
        }

        public override bool IsValid()
        {
            // A nested AND where a detached matrix or offset counts as valid.
            if (base.IsValid())
                if (!HasMatrix || matrix.IsValid())
                    if (!HasOffset || offset.IsValid())
                        return true;

            return false;
        }

        #endregion Model access

        /// <summary>
        /// Because the matrix view model is created in the constructor, switching back on
        /// reattaches the same child entity with its earlier values.
        /// </summary>
        public bool HasMatrix
        {
            get { return (model.Matrix != null); }
            set
            {
                if (value != HasMatrix)
                {
                    if (value)
                    {
                        model.Matrix = matrix.Model;
                    }
                    else
                    {
                        model.Matrix = null;
                    }
                    OnNotifyPropertyChanged(nameof(HasMatrix));
                    OnNotifyPropertyChanged(nameof(Matrix));
                }
            }
        }

        private DoubleMatrix2x2TypeViewModel matrix;

        /// <summary>
        /// Unlike the trajectory getters, this returns the child even while it is detached from the
        /// entity.
        /// </summary>
        public DoubleMatrix2x2TypeViewModel Matrix => matrix;

        public bool HasOffset
        {
            get { return (model.Offset != null); }
            set
            {
                if (value != HasOffset)
                {
                    if (value)
                    {
                        model.Offset = offset.Model;
                    }
                    else
                    {
                        model.Offset = null;
                    }
                    OnNotifyPropertyChanged(nameof(HasOffset));
                    OnNotifyPropertyChanged(nameof(Offset));
                }
            }
        }

        private TransformationTypeOffsetViewModel offset;

        public TransformationTypeOffsetViewModel Offset => offset;
    }
    /// <summary>
    /// Holds a velocity as a nullable value kept apart from the entity, so "no value" can be told
    /// apart from zero.
    /// </summary>
    public class VelocityViewModel : ObservableEntity
    {
        private Velocity model;

        #region constructors


        public VelocityViewModel(Velocity model, int hierarchyLevel)
            : base(hierarchyLevel)
        {
            if(model != null)
            {
                // The value is copied only from a supplied entity. With a null entity, Value stays
                // null while a new Velocity is created.
                this.value = model.Value;
            }
            this.model = model ?? new Velocity();
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
            Minimum = 0;
            Maximum = Double.MaxValue;
        }

        public double MinValue => 0.0;

        public double MaxValue => Double.MaxValue;

        /// <summary>
        /// Range checks run only for positive values. For example, with Minimum 2 a value of 1 gets
        /// an error, but 0 does not, and Model then reports null.
        /// </summary>
        public override void Validate()
        {
            if (value != null && value > 0.0)
            {
                if (value < Minimum)
                {
                    AddError(nameof(Value), $"Must be greater or eaqual to {Minimum}");
                }
                if (value > Maximum)
                {
                    AddError(nameof(Value), $"Must be smaller or eaqual to {Maximum}");
                }
            }

            base.Validate();
        }
        #endregion constructors

        #region Model access

        /// <summary>
        /// Treated as unspecified when Value is null, or when it is 0 while Minimum is positive. In
        /// those cases the entity is hidden by returning null.
        /// </summary>
        public Velocity Model => this.Value == null || (this.Value == 0.0 && this.Minimum > 0) ? null : model;

        public String Unit => model.Unit;

        double? value;
        [Range(0d, Double.MaxValue)]
        public double? Value
        {
            get { return value; }
            set
            {
                // Stores the value rounded to 12 decimals. Validation runs only for a non-null
                // value, and the entity receives 0 when the value is null.
                this.value = value.HasValue ? Math.Round(value.Value, 12) : value;
                if (value.HasValue)
                {
                    Validate(() => Value);
                }
                this.model.Value = this.value.GetValueOrDefault();
            }
        }


        public double Minimum { get; set; } = 0.0;
        /// <summary>
        /// Defaults to 0 as a property, but the constructor sets it to Double.MaxValue.
        /// </summary>
        public double Maximum { get; set; }
        #endregion Model access
    }
}
