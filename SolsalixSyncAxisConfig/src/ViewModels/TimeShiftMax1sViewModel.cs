/*
 * Wraps a time-shift value as a nullable number, kept apart from the model's plain double so that
 * "not set" differs from a stored value. The Value setter rounds the input, copies it into the
 * model with null written as 0, and validates only non-null values. Model hides the entity when
 * the value is unset. Bounds default to the full double range and can be narrowed through Minimum
 * and Maximum.
 */
using System.Linq.Expressions;
using Solsalix.SyncAxisConfig.Model;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class TimeShiftMax1sViewModel : ObservableEntity
    {
        Model.Entities.TimeShiftMax1s model;
        double? value;

        public TimeShiftMax1sViewModel(Model.Entities.TimeShiftMax1s model, int hierarchyLevel)
            : base("TimeShift", hierarchyLevel)
        {
            // The value is taken only from a supplied model; with the substituted default it stays
            // null.
            if (model != null)
                value = model.Value;
            this.model = model ?? new Model.Entities.TimeShiftMax1s();
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);

            // Setup min max boundaries
            Minimum = double.MinValue;
            Maximum = double.MaxValue;
        }

        /// <summary>
        /// Read-only aliases of the bounds, exposed under a second pair of names.
        /// </summary>
        public double MinValue { get { return Minimum; } }
        public double MaxValue { get { return Maximum; } }

        public override void Validate()
        {
            // Every value but zero is range-checked; zero counts as "not set" under a positive
            // minimum, as Model shows.
            if (value != 0)
            {
                // For a null value the test above is true, but lifted comparisons with null are
                // false, so no error is added.
                if (value < Minimum)
                    AddError("Value", string.Format("Must be greater or eaqual to {0}", Minimum));
                if (value > Maximum)
                    AddError("Value", string.Format("Must be smaller or eaqual to {0}", Maximum));
            }

            base.Validate();
        }

        public Model.Entities.TimeShiftMax1s Model
        {
            get
            {
                // An unset value yields null even though a model object always exists internally.
                if (value == null)
                    return null;
                if (value == 0 && Minimum > 0)
                    return null;
                return model;
            }
        }

        #region INotifyDataErrorInfo properties

        public string Unit { get { return model.Unit; } }

        public double? Value
        {
            get { return value; }
            set
            {
                // Rounding to 12 decimals removes binary noise, e.g. 0.1 + 0.2 =
                // 0.30000000000000004 is stored as 0.3.
                this.value = value.HasValue ? Math.Round(value.Value, 12) : value;
                // A cleared value is written to the model as 0, while the view model keeps null.
                model.Value = this.value.GetValueOrDefault();
                // Clearing the value skips validation, so an empty field adds no range error.
                if (this.value != null)
                    Validate(() => Value);
            }
        }

        public double Minimum { get; set; }
        public double Maximum { get; set; }

        #endregion

    }
}
