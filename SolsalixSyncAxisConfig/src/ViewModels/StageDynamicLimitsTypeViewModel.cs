/*
 * Wraps a stage's dynamic limits entity for binding, with velocity, acceleration and jerk child
 * view models. The constructor first fills the null parts of a supplied entity with defaults, or
 * creates a new entity, then builds the children over those parts. A change on any child runs
 * UpdateValues. That has all three children write their edits into their own entities, then
 * assigns those back into the wrapped entity. Changes raised by the entity itself are raised again
 * under the same names.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class StageDynamicLimitsTypeViewModel : ObservableEntity
    {
        private StageDynamicLimitsType model;
        private VelocityViewModel velocity;
        private AccelerationViewModel acceleration;
        private JerkViewModel jerk;

        public StageDynamicLimitsTypeViewModel(StageDynamicLimitsType model, String objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            // Defaults are filled in before the children are built, so the children wrap the
            // defaulted parts.
            if (model != null)
            {
                model.SetNullsToDefaults();
            }
            this.model = model ?? StageDynamicLimitsType.CreateNew();
            // Raises entity changes again under the same names, so bindings here follow edits made
            // on the entity.
            this.model.PropertyChanged += (x, e) => { this.OnNotifyPropertyChanged(e.PropertyName); };
            velocity = new VelocityViewModel(this.model.Velocity, hierarchyLevel + 1);
            acceleration = new AccelerationViewModel(this.model.Acceleration, hierarchyLevel + 1);
            jerk = new JerkViewModel(this.model.Jerk, hierarchyLevel + 1);
            velocity.PropertyChanged += OnValueChanged;
            acceleration.PropertyChanged += OnValueChanged;
            jerk.PropertyChanged += OnValueChanged;
        }

        /// <summary>
        /// Any child change, whatever the property, syncs all three parts again.
        /// </summary>
        private void OnValueChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateValues();
        }

        public StageDynamicLimitsType Model
        {
            get { return model; }
        }

        private void UpdateValues()
        {
            velocity.UpdateModel();
            model.Velocity = velocity.Model;

            // Goes through the Acceleration property, which returns the same acceleration field
            // the other lines use.
            Acceleration.UpdateModel();
            model.Acceleration = acceleration.Model;

            jerk.UpdateModel();
            model.Jerk = jerk.Model;
        }

        public override void Validate()
        {
            base.Validate();
            velocity.Validate();
            jerk.Validate();
            acceleration.Validate();
        }

        public override void UpdateModel()
        {
            base.UpdateModel();
            UpdateValues();
        }

        public override bool IsValid()
        {
            // && stops at the first invalid child, checked in velocity, jerk, acceleration order.
            return base.IsValid()
                && velocity.IsValid()
                && jerk.IsValid()
                && acceleration.IsValid();
        }

        /// <summary>
        /// Starts with this object's own error, then adds each child's error labelled by its part
        /// name.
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

        /// <summary>
        /// Push down of the encapsulation of the view models.
        /// It would be better to use the model directly
        /// in the Binding but it didn't work.
        /// </summary>
        public VelocityViewModel Velocity
        {
            get { return velocity; }
        }
        public AccelerationViewModel Acceleration
        {
            get { return acceleration; }
        }                                
        public JerkViewModel Jerk
        {
            get { return jerk; }
        }

    }
}
