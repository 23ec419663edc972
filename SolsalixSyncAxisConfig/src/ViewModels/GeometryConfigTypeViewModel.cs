/*
 * Wraps a geometry configuration entity for editing: the blend mode, cyclic flag and spline mode
 * pass straight through to it, while three optional lengths are handled by child LengthViewModel
 * objects. Whether a length is present is read from whether its entity field is null. The Has
 * setters attach or detach the child's model, and each child's change event re-derives presence
 * from the child's IsSpecified. UpdateModel, IsValid and Validate consult only the lengths that
 * are present. The constructor must create all three children before it subscribes to them, which
 * it does by going through the property getters.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// Each optional length exists in the model only while its Has flag is true; the child view
    /// models are kept so a value survives being turned off and on again.
    /// </summary>
    public class GeometryConfigTypeViewModel : ObservableEntity
    {
        /// <summary>
        /// The entity edited in place; never null after construction, because every member below
        /// dereferences it without a check.
        /// </summary>
        GeometryConfigType model;
        /// <summary>
        /// Kept even while the radius is absent from the entity, so its last input can be
        /// reattached later.
        /// </summary>
        LengthViewModel maxBlendRadius;
        LengthViewModel approxBlendLimit;
        LengthViewModel splineConversionLengthLimit;


        public GeometryConfigTypeViewModel(GeometryConfigType model, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            // A null argument is replaced by a fresh entity rather than rejected, so a view model
            // can be built before any data exists.
            this.model = model ?? GeometryConfigType.CreateNew();

            // Children are built only for lengths already present; the others are made lazily by
            // their property getters.
            if (this.model.MaxBlendRadius != null)
                maxBlendRadius = new LengthViewModel(this.Model.MaxBlendRadius, hierarchyLevel + 1);
            if (this.model.ApproxBlendLimit != null)
                approxBlendLimit = new LengthViewModel(this.Model.ApproxBlendLimit, hierarchyLevel + 1);
            if (this.model.SplineConversionLengthLimit != null)
                splineConversionLengthLimit = new LengthViewModel(this.Model.SplineConversionLengthLimit, hierarchyLevel + 1);

            // These go through the getters, not the fields, so missing children are created here
            // before subscribing.
            MaxBlendRadius.PropertyChanged += MaxVectorBlendRadius_PropertyChanged;
            ApproxBlendLimit.PropertyChanged += VectorApproxLimit_PropertyChanged;
            SplineConversionLengthLimit.PropertyChanged += SplineConversionLengthLimit_PropertyChanged;
        }

        /// <summary>
        /// Raised for any property change of the child; senders that are not LengthViewModel
        /// instances are ignored.
        /// </summary>
        void SplineConversionLengthLimit_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = sender as LengthViewModel;
            if (vm != null)
            {
                // Any edit of the child re-derives presence from IsSpecified, so clearing the
                // length detaches it from the model.
                HasSplineConversionLengthLimit = vm.IsSpecified;
                // Sent even when presence did not change, so bindings to the child re-read it
                // after every edit.
                OnNotifyPropertyChanged(() => SplineConversionLengthLimit);
            }
        }

        void VectorApproxLimit_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = sender as LengthViewModel;
            if (vm != null)
            {
                // Same rule as the spline limit: presence follows whether the child currently
                // holds a value.
                HasApproxBlendLimit = vm.IsSpecified;
                OnNotifyPropertyChanged(() => ApproxBlendLimit);
            }
        }

        void MaxVectorBlendRadius_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = sender as LengthViewModel;
            if (vm != null)
            {
                HasMaxBlendRadius = vm.IsSpecified;
                OnNotifyPropertyChanged(() => MaxBlendRadius);
            }
        }

        /// <summary>
        /// For each present length, the child first writes its edits into its own model, and only
        /// then is that model stored in the entity, so the entity receives the updated values.
        /// </summary>
        public override void UpdateModel()
        {
            base.UpdateModel();

            // Each length is written back only when present, so a removed length stays null in the
            // model.
            if (HasMaxBlendRadius)
            {
                maxBlendRadius.UpdateModel();
                model.MaxBlendRadius = maxBlendRadius.Model;
            }
            if (HasApproxBlendLimit)
            {
                approxBlendLimit.UpdateModel();
                model.ApproxBlendLimit = approxBlendLimit.Model;
            }
            if (HasSplineConversionLengthLimit)
            {
                splineConversionLengthLimit.UpdateModel();
                model.SplineConversionLengthLimit = splineConversionLengthLimit.Model;
            }
        }

        /// <summary>
        /// Evaluation short-circuits: once the base or a present length fails, later lengths are
        /// not asked.
        /// </summary>
        public override bool IsValid()
        {
            // Absent lengths are not validated and cannot make the object invalid.
            return base.IsValid()
                && (!HasMaxBlendRadius || maxBlendRadius.IsValid())
                && (!HasApproxBlendLimit || approxBlendLimit.IsValid())
                && (!HasSplineConversionLengthLimit || splineConversionLengthLimit.IsValid());
        }

        /// <summary>
        /// Absent lengths are skipped, matching IsValid, so a detached length with stale input
        /// reports no errors.
        /// </summary>
        public override void Validate()
        {
            if (HasMaxBlendRadius)
                maxBlendRadius.Validate();
            if (HasApproxBlendLimit)
                approxBlendLimit.Validate();
            if (HasSplineConversionLengthLimit)
                splineConversionLengthLimit.Validate();

            base.Validate();
        }

        public Model.Entities.GeometryConfigType Model
        {
            get { return model; }
        }

        public bool HasMaxBlendRadius
        {
            // Presence lives only in the entity, so there is no separate flag that could fall out
            // of step with it.
            get { return model.MaxBlendRadius != null; }
            set
            {
                // The guard stops repeated sets from raising events; for example, setting true
                // while the entity already holds a radius does nothing.
                if (value != HasMaxBlendRadius)
                {
                    // Uses the field: the constructor's getter call has already created it, so it
                    // is not null here.
                    if (value)
                        model.MaxBlendRadius = maxBlendRadius.Model;
                    else
                        model.MaxBlendRadius = null;
                    // Both the flag and the child property are announced, since views bound to
                    // either may change state when the length is attached or removed.
                    OnNotifyPropertyChanged("HasMaxBlendRadius");
                    OnNotifyPropertyChanged("MaxBlendRadius");
                }
            }
        }

        public LengthViewModel MaxBlendRadius
        {
            get
            {
                if (maxBlendRadius == null)
                    maxBlendRadius = new LengthViewModel(model.MaxBlendRadius, hierarchyLevel + 1);
                return maxBlendRadius;
            }
        }

        public bool HasApproxBlendLimit
        {
            get { return model.ApproxBlendLimit != null; }
            set
            {
                if (value != HasApproxBlendLimit)
                {
                    // Unlike the radius setter, this goes through the getter, so the child is
                    // created here if it is still missing.
                    if (value)
                        model.ApproxBlendLimit = ApproxBlendLimit.Model;
                    else
                        model.ApproxBlendLimit = null;
                    OnNotifyPropertyChanged("HasApproxBlendLimit");
                    OnNotifyPropertyChanged("ApproxBlendLimit");
                }
            }
        }

        public LengthViewModel ApproxBlendLimit
        {
            get
            {
                // Created at most once; later calls return the same object, so the handler
                // subscribed in the constructor stays attached.
                if (approxBlendLimit == null)
                    approxBlendLimit = new LengthViewModel(model.ApproxBlendLimit, hierarchyLevel + 1);
                return approxBlendLimit;
            }
        }

        public bool HasSplineConversionLengthLimit
        {
            get { return model.SplineConversionLengthLimit != null; }
            set
            {
                if (value != HasSplineConversionLengthLimit)
                {
                    if (value)
                        model.SplineConversionLengthLimit = SplineConversionLengthLimit.Model;
                    else
                        model.SplineConversionLengthLimit = null;
                    OnNotifyPropertyChanged("HasSplineConversionLengthLimit");
                    OnNotifyPropertyChanged("SplineConversionLengthLimit");
                }
            }
        }

        public LengthViewModel SplineConversionLengthLimit
        {
            get
            {
                if (splineConversionLengthLimit == null)
                    splineConversionLengthLimit = new LengthViewModel(model.SplineConversionLengthLimit, hierarchyLevel + 1);
                return splineConversionLengthLimit;
            }
        }

        public GeometryConfigTypeBlendMode BlendMode
        {
            // Plain pass-through: no validation and no change notification are raised here.
            set { model.BlendMode = value; }
            get { return model.BlendMode; }
        }

        public bool? AutoCyclicGeometry
        {
            // A null from the editor is stored as false, so the getter reads false afterwards
            // rather than null.
            set { model.AutoCyclicGeometry = value ?? false; }
            get { return model.AutoCyclicGeometry; }
        }

        public GeometryConfigTypeSplineMode? SplineMode
        {
            // Null is stored as the enum's default value.
            set { model.SplineMode = value.GetValueOrDefault(); }
            get { return model.SplineMode; }
        }
    }
}
