/*
 * Wraps a ZeroVelocity entity for editing and keeps a nullable copy of its value apart from the
 * entity, so that "no value" can be told from zero. The Value setter rounds the input, validates
 * it against Minimum and Maximum, and writes it back to the entity. Model hands out the entity
 * only when the edited value is meaningful. Property changes on the entity are forwarded through
 * OnNotifyPropertyChanged.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class ZeroVelocityViewModel : ObservableEntity
    {
        private ZeroVelocity model;
        private double? value;

        public ZeroVelocityViewModel(ZeroVelocity model, int hierarchyLevel)
            : base(hierarchyLevel)
        {
            // With no entity given, the nullable copy stays null even though a fresh entity is
            // created, so Model returns null until Value is set.
            if (model != null)
            {
                value = model.Value;
            }

            this.model = model ?? new ZeroVelocity();
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);

            this.Minimum = 0;
            this.Maximum = double.MaxValue;
        }

        public double MinValue { get { return 0; } }

        public double MaxValue { get { return double.MaxValue; } }

        public override void Validate()
        {
            // Bounds are checked only for positive values, so zero or null passes here.
            if (value > 0)
            {
                if (value < this.Minimum)
                {
                    AddError("Value", string.Format("Must be greater or eaqual to {0}", this.Minimum));
                }
                if (value > this.Maximum)
                {
                    AddError("Value", string.Format("Must be smaller or eaqual to {0}", this.Maximum));
                }
            }
            base.Validate();
        }

        public ZeroVelocity Model
        {
            get
            {
                if (value == null)
                {
                    return null;
                }
                //Prevent the case where Minimum is greater than 0, and Value is 0 (inside the box).
                //That is undesirable because such a model would validate as ok. So we return null.
                if (value == 0 && this.Minimum > 0)
                {
                    return null;
                }
                return this.model;
            }
        }

        public string Unit
        {
            get
            {
                return this.model.Unit;
            }
        }

        [Range(0, double.MaxValue)]
        public double? Value
        {
            get
            {
                return this.value;
            }

            set
            {
                // Rounding to 12 decimals absorbs floating-point noise; for example, 0.1 + 0.2 =
                // 0.30000000000000004 becomes 0.3.
                this.value = value == null ? value : Math.Round(value.Value, 12);
                if (value != null)
                {
                    Validate(() => this.Value);
                }
                // A null is written to the entity as 0, while the local copy stays null.
                this.model.Value = this.value ?? 0;
            }
        }

        public double Minimum { get; set; }
        public double Maximum { get; set; }
    }
}
