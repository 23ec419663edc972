/*
 * Binds a TimeShift entity through a nullable value cached next to it, which keeps a blank entry
 * distinct from a zero shift. Writes are rounded to 12 decimals, stored in the entity and
 * range-checked against Minimum and Maximum. Unlike the duration view models, both bounds start
 * unlimited, so negative shifts are accepted by default. Model withholds the entity when no value
 * exists, or when the value is zero and Minimum has been set positive.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class TimeShiftViewModel : ObservableEntity
    {
        private TimeShift model;
        private double? value;

        public TimeShiftViewModel(TimeShift model, int hierarchyLevel) : base("TimeShift", hierarchyLevel)
        {
            // A missing entity leaves the cached value null, and Model returns null until Value is
            // written.
            if (model != null) this.value = model.Value;
            this.model = model ?? new TimeShift();
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);

            // Starting at double.MinValue admits negative shifts. It also keeps Minimum
            // non-positive, so a zero shift is returned by Model unless a caller raises Minimum.
            this.Minimum = double.MinValue;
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
            // Zero is never range-checked; with a positive Minimum it means unset, as Model shows.
            if (this.value != 0.0)
            {
                // A null value fails both comparisons and so gets no range error.
                if (this.value < this.Minimum)
                    this.AddError("Value", string.Format("Must be greater or eaqual to {0}", this.Minimum));
                if (this.value > this.Maximum)
                    this.AddError("Value", string.Format("Must be smaller or eaqual to {0}", this.Maximum));
            }
            base.Validate();
        }

        public TimeShift Model
        {
            get
            {
                if (!this.value.HasValue) return null;
                // With the default bounds this never applies. Only after Minimum is set to, say, 1
                // does a zero value make Model return null.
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
                this.value = value.HasValue ? Math.Round(value.Value, 12) : value;
                // A cleared value is written to the entity as 0.
                model.Value = this.value.GetValueOrDefault();
                if(this.value.HasValue) this.Validate(() => Value);
            }
        }


        public double Minimum { get; set; }
        public double Maximum { get; set; }
    }
}
