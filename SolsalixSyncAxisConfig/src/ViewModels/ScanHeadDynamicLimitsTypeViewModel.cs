/*
 * Wraps a scan head's dynamic limits entity for data binding, showing its velocity, acceleration
 * and jerk as child view models and offering a selectable device type. LoadModel builds the three
 * children over the entity's parts and hooks their change events. Any child change runs
 * UpdateValues, which writes each child back into the entity and works out the device type again.
 * Picking a device type instead overwrites the entity with that type's defaults, rebuilds the
 * children and re-announces the three child properties. The list holds XL and D3X, plus Custom
 * only while DetermineType reports Custom.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class ScanHeadDynamicLimitsTypeViewModel : ObservableEntity
    {
        private ScanHeadDynamicLimitsType model;
        private RadVelocityViewModel velocity;
        private RadAccelerationViewModel acceleration;
        private RadJerkViewModel jerk;

        /// <summary>
        /// Starting value only; the constructor replaces it with the type worked out from the
        /// entity's values.
        /// </summary>
        private ScanHeadDynamicLimitsType.ScanHeadDeviceType scanHeadDeviceType = ScanHeadDynamicLimitsType.ScanHeadDeviceType.XL;

        /// <summary>
        /// These are the fixed choices; Custom is added and removed by UpdateScanHeadDeviceType as
        /// the values change.
        /// </summary>
        private ObservableCollection<ScanHeadDynamicLimitsType.ScanHeadDeviceType> scanHeadDeviceTypeList = new ObservableCollection
            <ScanHeadDynamicLimitsType.
                ScanHeadDeviceType>
        {
            ScanHeadDynamicLimitsType.ScanHeadDeviceType.XL,
            ScanHeadDynamicLimitsType.ScanHeadDeviceType.D3X
        };

        public ScanHeadDynamicLimitsTypeViewModel(ScanHeadDynamicLimitsType model, int hierarchyLevel)
            : base(hierarchyLevel)
        {
            // A null entity is replaced by a fresh one, so LoadModel always gets a real entity to
            // wrap.
            LoadModel(model ?? new ScanHeadDynamicLimitsType());
            // Called without notification, so building the view model raises no ScanHeadDeviceType
            // change.
            UpdateScanHeadDeviceType();
        }

        public void LoadModel(ScanHeadDynamicLimitsType model)
        {
            // Null is ignored, and the current entity and children are kept.
            if (model == null)
            {
                return;
            }

            this.model = model;

            // Unhooking the old child before replacing it keeps a discarded child from still
            // triggering UpdateValues.
            if (velocity != null)
            {
                velocity.PropertyChanged -= OnValueChanged;
            }
            velocity = new RadVelocityViewModel(this.model.Velocity, hierarchyLevel + 1);
            velocity.PropertyChanged -= OnValueChanged;
            velocity.PropertyChanged += OnValueChanged;

            if (acceleration != null)
            {
                acceleration.PropertyChanged -= OnValueChanged;
            }
            acceleration = new RadAccelerationViewModel(this.model.Acceleration, hierarchyLevel + 1);
            acceleration.PropertyChanged -= OnValueChanged;
            acceleration.PropertyChanged += OnValueChanged;

            if (jerk != null)
            {
                jerk.PropertyChanged -= OnValueChanged;
            }
            jerk = new RadJerkViewModel(this.model.Jerk, hierarchyLevel + 1);
            jerk.PropertyChanged -= OnValueChanged;
            jerk.PropertyChanged += OnValueChanged;
        }

        /// <summary>
        /// Any property change on any child, whatever its name, syncs all three parts and the
        /// device type again.
        /// </summary>
        private void OnValueChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateValues();
        }

        public ScanHeadDynamicLimitsType Model
        {
            get { return model; }
        }

        /// <summary>
        /// Each child first writes its edits into its own entity, which is then assigned back into
        /// the wrapped entity. This ensures DetermineType at the end sees the current values.
        /// </summary>
        private void UpdateValues()
        {
            velocity.UpdateModel();
            model.Velocity = velocity.Model;

            acceleration.UpdateModel();
            model.Acceleration = acceleration.Model;

            jerk.UpdateModel();
            model.Jerk = jerk.Model;

            // Notifies, so when an edit makes the values match a preset or none, the selector
            // follows and Custom is added or dropped.
            UpdateScanHeadDeviceType(true);
        }

        public override void Validate()
        {
            base.Validate();

            velocity.Validate();
            acceleration.Validate();
            jerk.Validate();
        }

        public override void UpdateModel()
        {
            base.UpdateModel();
            UpdateValues();
        }

        public override bool IsValid()
        {
            // && stops at the first invalid part, so later children are not asked once one fails.
            return base.IsValid()
                && velocity.IsValid()
                && jerk.IsValid()
                && acceleration.IsValid();
        }

        /// <summary>
        /// Starts with this object's own error, then adds each child's error labelled by its part
        /// name, in velocity, acceleration, jerk order.
        /// </summary>
        public override string GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());
            sb.Append(MakeErrorString("Velocity", velocity.GetError()));
            sb.Append(MakeErrorString("Acceleration", acceleration.GetError()));
            sb.Append(MakeErrorString("Jerk", jerk.GetError()));
            return sb.ToString();
        }

        private void UpdateScanHeadDeviceType(bool raiseNotification = false)
        {
            scanHeadDeviceType = Model.DetermineType();
            // Example: values that DetermineType reports as Custom put Custom into the list so the
            // selector can show it. Once they report XL again, the block below removes Custom.
            if ((scanHeadDeviceType == ScanHeadDynamicLimitsType.ScanHeadDeviceType.Custom) && (!ScanHeadDeviceTypeList.Contains(ScanHeadDynamicLimitsType.ScanHeadDeviceType.Custom)))
            {
                ScanHeadDeviceTypeList.Add(ScanHeadDynamicLimitsType.ScanHeadDeviceType.Custom);
            }
            if ((scanHeadDeviceType != ScanHeadDynamicLimitsType.ScanHeadDeviceType.Custom) && (ScanHeadDeviceTypeList.Contains(ScanHeadDynamicLimitsType.ScanHeadDeviceType.Custom)))
            {
                ScanHeadDeviceTypeList.Remove(ScanHeadDynamicLimitsType.ScanHeadDeviceType.Custom);
            }

            // Only UpdateValues asks for the notification; the constructor and the
            // ScanHeadDeviceType setter do not.
            if (raiseNotification)
            {
                ValueChanged("ScanHeadDeviceType");
            }
        }
        

        /// <summary>
        /// Push down of the encapsulation of the view models.
        /// It would be better to use the model directly
        /// in the Binding but it didn't work.
        /// </summary>
        public RadVelocityViewModel Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }
        public RadAccelerationViewModel Acceleration
        {
            get { return acceleration; }
            set { acceleration = value; }
        }                                
        public RadJerkViewModel Jerk
        {
            get { return jerk; }
            set { jerk = value; }
        }

        public ScanHeadDynamicLimitsType.ScanHeadDeviceType ScanHeadDeviceType
        {
            get
            {
                return scanHeadDeviceType;
            }
            set
            {
                // Picking the current type again does nothing, so the entity's values are not
                // reset to defaults.
                if (value != scanHeadDeviceType)
                {
                    scanHeadDeviceType = value;
                    // Overwrites the entity's limits with the defaults for the chosen type.
                    // LoadModel then rebuilds the children around the changed entity so they show
                    // the new values.
                    model.SetDefaults(scanHeadDeviceType);
                    LoadModel(model);
                    // Works the type out again from the new values and adds or drops Custom to
                    // match.
                    UpdateScanHeadDeviceType();

                    // The children were replaced, so bindings to the three child properties are
                    // told to fetch the new instances.
                    ValueChanged("Velocity");
                    ValueChanged("Acceleration");
                    ValueChanged("Jerk");
                }
            }
        }

        public IList<ScanHeadDynamicLimitsType.ScanHeadDeviceType> ScanHeadDeviceTypeList
        {
            get{return scanHeadDeviceTypeList;}
        }
    }
}
