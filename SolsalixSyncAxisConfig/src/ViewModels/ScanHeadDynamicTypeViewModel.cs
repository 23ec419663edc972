/*
 * Wraps a scan head dynamics entity for data binding, showing its acceleration and jerk as child
 * view models. LoadModel builds both children over the entity's parts and hooks their change
 * events. It then calls UpdateModel, so the entity holds the children's models right away. Any
 * later child change runs UpdateValues, which has each child write its edits into its own entity
 * and assigns that back into the wrapped entity. Validation, validity and error text combine this
 * object's own checks with those of both children.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Model.ParameterValidation;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class ScanHeadDynamicTypeViewModel : ObservableEntity
    {
        private ScanHeadDynamicsType model;
        private RadAccelerationViewModel acceleration;
        private RadJerkViewModel jerk;

        public ScanHeadDynamicTypeViewModel(ScanHeadDynamicsType model, String objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            // A null entity is swapped for a fresh one, so LoadModel always runs with a real
            // entity.
            LoadModel(model ?? new ScanHeadDynamicsType());
        }

        public void LoadModel(ScanHeadDynamicsType model)
        {
            if (model == null)
            {
                return;
            }

            this.model = model;

            // Unhooking the old child first keeps a replaced child from still updating the entity.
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

            // Pushes the new children's models into the entity at once, without waiting for a
            // child to change.
            UpdateModel();
        }

        private void OnValueChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change on either child, whatever the property, syncs both parts again.
            UpdateValues();
        }

        public ScanHeadDynamicsType Model
        {
            get { return model; }
        }

        private void UpdateValues()
        {
            acceleration.UpdateModel();
            model.Acceleration = acceleration.Model;

            jerk.UpdateModel();
            model.Jerk = jerk.Model;
        }

        public override void Validate()
        {
            base.Validate();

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
            // && stops at the first failure, so jerk is checked before acceleration, and
            // acceleration is skipped when jerk is invalid.
            return base.IsValid() 
                && jerk.IsValid()
                && acceleration.IsValid();
        }

        /// <summary>
        /// Starts with this object's own error, then adds the acceleration and jerk errors, each
        /// labelled by its part name.
        /// </summary>
        public override string GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());
            sb.Append(MakeErrorString("Acceleration", acceleration.GetError()));
            sb.Append(MakeErrorString("Jerk", jerk.GetError()));
            return sb.ToString();
        }

        /// <summary>
        /// Push down of the encapsulation of the view models.
        /// It would be better to use the model directly
        /// in the Binding but it didn't work.
        /// </summary>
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
    }
}
