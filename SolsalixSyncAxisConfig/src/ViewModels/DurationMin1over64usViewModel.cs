/*
 * Wraps a DurationMin1over64us entity behind a nullable value held separately, so that an empty
 * field differs from a zero duration. Setting Value rounds it to 12 decimals, writes it through to
 * the entity and range-checks it against Minimum and Maximum, both of which can be changed after
 * construction. Reading Model yields the entity only when a value exists and is not a zero
 * standing for "unset" under a positive Minimum.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class DurationMin1over64usViewModel : ObservableEntity
    {
        private DurationMin1over64us model;
        private double? value;

        public DurationMin1over64usViewModel(DurationMin1over64us model, int hierarchyLevel) : base("Duration", hierarchyLevel)
        {
            // The cached value comes only from a supplied entity. When none is given it remains
            // null, so Model yields null until a value is entered.
            if (model != null) this.value = model.Value;
            this.model = model ?? new DurationMin1over64us();
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);

            // Minimum is left at 0, so by default only negative values fall out of range.
            this.Maximum = double.MaxValue;
        }

        public double MinValue
        {
            get { return Minimum; }
        }
        public double MaxValue
        {
            get { return Maximum; }
        }

        public override void Validate()
        {
            // Zero is never range-checked, since it means unset, as Model shows.
            if (this.value != 0.0)
            {
                // Comparisons against a null value are false, so an empty field raises neither
                // error.
                if (this.value < this.Minimum)
                    this.AddError("Value", string.Format("Must be greater or eaqual to {0}", this.Minimum));
                if (this.value > this.Maximum)
                    this.AddError("Value", string.Format("Must be smaller or eaqual to {0}", this.Maximum));
            }
            base.Validate();
        }

        public DurationMin1over64us Model
        {
            get
            {
                if (!this.value.HasValue) return null;
                // For example, with Minimum 0.5 a zero value makes Model null. If Minimum is 0,
                // zero is passed on as a genuine duration.
                if (this.value == 0.0 && this.Minimum > 0) return null;
                return this.model;
            }
        }

        public string Unit
        {
            get { return this.model.Unit; }
        }

        public double? Value
        {
            get { return this.value; }
            set
            {
                // Rounding strips floating-point noise; for example 0.30000000000000004 is kept as
                // 0.3.
                this.value = value.HasValue ? Math.Round(value.Value, 12) : value;
                // When the value is cleared, the entity receives 0 rather than keeping its old
                // number.
                model.Value = this.value.GetValueOrDefault();
                if(this.value.HasValue) this.Validate(() => Value);
            }
        }


        public double Minimum { get; set; }
        public double Maximum { get; set; }
    }
}
