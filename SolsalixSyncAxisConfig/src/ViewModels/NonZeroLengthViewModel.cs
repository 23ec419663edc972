/*
 * Wraps a NonZeroLength model for editing through a nullable value, where null means not
 * specified. The model always holds a number; null is written to it as 0. Values are rounded to 12
 * decimals, and magnitudes up to 1e-09 are reported as errors.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class NonZeroLengthViewModel : ObservableEntity
    {
        private NonZeroLength model;
        private double? value;

        /// <summary>
        /// The value is copied only from a supplied model. With a null model the value stays null
        /// and a fresh NonZeroLength is used.
        /// </summary>
        public NonZeroLengthViewModel(NonZeroLength model, int hierarchyLevel)
            : base(hierarchyLevel)
        {
            if (model != null)
                value = model.Value;
            this.model = model ?? new NonZeroLength();
        }

        /// <summary>
        /// A null value is not checked, so an unspecified length never produces an error. Both
        /// -1e-10 and 1e-09 fail the check.
        /// </summary>
        public override void Validate()
        {
            if (Value.HasValue)
            {
                if (Math.Abs(Value.Value) <= 1e-09)
                {
                    AddError(
                        nameof(Value),
                        String.Format("Value must a non zero double"));
                }
            }
            base.Validate();
        }

        #region Properties

        public NonZeroLength Model
        {
            get { return model; }
        }

        public string Unit
        {
            get { return model.Unit; }
        }

        /// <summary>
        /// represents value of <see cref="Model.Value"/>.
        /// </summary>
        [NonZero]
        public double? Value
        {
            get { return value; }
            // The comparison uses the unrounded input, so setting 0.1234567890123 when
            // 0.123456789012 is stored passes the check and rounds to the same number again. The
            // model receives 0 for null. PropertyChanged for Value is raised only when Validate(()
            // => Value) returns false.
            set
            {
                if (this.value != value)
                {
                    this.value = value == null
                        ? value
                        : Math.Round(value.Value, 12);
                    Model.Value = this.value.GetValueOrDefault();
                    if (!Validate(() => Value))
                    {
                        OnNotifyPropertyChanged(() => Value);
                    }
                }
            }
        }

        public bool IsSpecified
        {
            get { return value.HasValue; }
        }

        public double MaxValue { get { return double.MaxValue; } }

        public double MinValue { get { return 1e-13; } }

        #endregion
    }
}
