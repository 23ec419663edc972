/*
 * Edits an optional jerk value, keeping a nullable copy beside the entity so that unset can be
 * told apart from zero. The setter rounds, validates and writes the entity; Model returns null
 * when there is no usable value, letting callers leave the field out.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using System;
using System.ComponentModel.DataAnnotations;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class JerkViewModel : Mvvm.ObservableEntity
    {
        private Jerk model;
        /// <summary>
        /// Null means unset; in that case the entity holds 0.
        /// </summary>
        private double? value;

        public JerkViewModel(Jerk model, int hierarchyLevel) : base(hierarchyLevel)
        {
            // Only a supplied entity seeds the value; with none, value stays null although a new
            // entity is created.
            if (model != null)
                this.value = model.Value;
            this.model = model ?? new Jerk();
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);

            Minimum = 0;
            Maximum = Double.MaxValue;
        }

        public double MinValue
        {
            get { return 0; }
        }

        public double MaxValue
        {
            get { return Double.MaxValue; }
        }

        public override void Validate()
        {
            // Range checks run only for positive values, so null and 0 skip them. With Minimum 5,
            // a value of 3 adds an error while 0 adds none.
            if (this.value > 0.0)
            {
                if (value < Minimum)
                    AddError(nameof(Value), String.Format("Must be greater or eaqual to {0}", Minimum));
                if (value > Maximum)
                    AddError(nameof(Value), String.Format("Must be smaller or eaqual to {0}", Maximum));
            }
            base.Validate();
        }

        public Jerk Model
        {
            get
            {
                if (!this.value.HasValue)
                    return null;
                // A zero counts as unset when Minimum is above zero: Minimum 1 with Value 0 gives
                // null.
                if (value==0.0 && this.Minimum>0.0)
                    return null;
                return this.model;
            }
        }

        public string Unit
        {
            get { return this.model.Unit; }
        }

        [Range(0.0, Double.MaxValue)]
        public double? Value
        {
            get { return this.value; }
            set
            {
                // Rounding to 12 places turns 0.1 + 0.2 into 0.3.
                this.value = value.HasValue ? Math.Round(value.Value, 12):value;
                if (value.HasValue)
                    Validate(() => this.Value);
                // A null value is written to the entity as 0.
                this.model.Value = this.value.GetValueOrDefault();
            }
        }

        public double Minimum
        {
            get;
            set;
        }

        public double Maximum
        {
            get;
            set;
        }

    }
}
