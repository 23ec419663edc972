/*
 * Manages an angular velocity in rad/s as a nullable value that is rounded to 12 decimals and
 * copied into a RadVelocity model, with null stored as 0. It is bounded by the settable Minimum
 * and Maximum. The Model getter returns null when the value is unset, or when it is 0 while
 * Minimum is positive, so such values are treated as absent.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System;
using System.ComponentModel.DataAnnotations;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class RadVelocityViewModel : ObservableEntity
    {
        private RadVelocity model;
        private double? value;

        /// <summary>
        /// The field is seeded from the model only when one is given. A null model means the value
        /// starts unset and a new default model is used.
        /// </summary>
        public RadVelocityViewModel(RadVelocity model, int hierarchyLevel)
            : base(hierarchyLevel)
        {
            if (model != null)
                value = model.Value;
            this.model = model ?? new RadVelocity();

            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);

            // Start fully open from 0 upward. MinValue and MaxValue remain fixed at these numbers
            // even if Minimum or Maximum change.
            Minimum = 0;
            Maximum = double.MaxValue;
        }

        #region Properties

        public double MinValue { get { return 0; } }

        public double MaxValue { get { return double.MaxValue; } }
        /// <summary>
        /// Only a positive value is range-checked, because null becomes 0 and fails the guard. With
        /// Minimum = 2, a value of 1 yields "Must be greater…".
        /// </summary>
        public override void Validate()
        {
            if (value.GetValueOrDefault() > 0)
            {
                if (this.value < Minimum)
                {
                    AddError(
                        "Value",
                        String.Format("Must be greater or eaqual to {0}", Minimum));
                }
                if (this.value > Maximum)
                {
                    AddError(
                        "Value",
                        String.Format("Must be smaller or eaqual to {0}", Maximum));
                }
            }
            base.Validate();
        }

        /// <summary>
        /// Callers get null instead of a model holding the fallback 0 when nothing was entered. The
        /// same applies when 0 was entered and Minimum is positive.
        /// </summary>
        public RadVelocity Model
        {
            get
            {
                if (!value.HasValue)
                    return null;
                if (value == 0 && Minimum > 0)
                    return null;
                return model;
            }
        }

        public string Unit
        {
            get { return model.Unit; }
        }

        /// <summary> value in rad/s
        /// represents value of <see cref="Model.Value"/>.
        /// </summary>
        [Range(0, double.MaxValue)]
        public double? Value
        {
            get { return value; }
            // Unlike NonZeroLengthViewModel there is no change check, so repeated assignments
            // always re-round, re-validate non-null input and rewrite the model.
            set
            {
                this.value = value == null
                    ? value
                    : Math.Round(value.Value, 12); ;
                if (value.HasValue)
                {
                    Validate(() => Value);
                }
                model.Value = this.value.GetValueOrDefault();
            }
        }

        /// <summary>
        /// represents minimum value for velocity in rad/s
        /// </summary>
        public double Minimum { get; set; }

        /// <summary>
        /// represents maximum value for velocity in rad/s
        /// </summary>
        public double Maximum { get; set; }

        #endregion
    }
}
