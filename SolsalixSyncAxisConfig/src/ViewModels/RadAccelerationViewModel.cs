/*
 * Edits an angular acceleration in rad/s² as a nullable value that is rounded to 12 decimals and
 * written through to a RadAcceleration model, with null stored as 0. Minimum and Maximum drive
 * validation. The Model getter returns null when the value should be left out, meaning it is
 * unset, or it is 0 while Minimum is positive.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System;
using System.ComponentModel.DataAnnotations;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class RadAccelerationViewModel : ObservableEntity
    {
        private RadAcceleration model;
        private double? value;

        public RadAccelerationViewModel(RadAcceleration model, int hierarchyLevel)
            : base(hierarchyLevel)
        {
            if (model != null)
                value = model.Value;
            this.model = model ?? new RadAcceleration();

            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);

            // These defaults accept any non-negative value. MinValue and MaxValue stay fixed
            // whatever these properties are set to later.
            Minimum = 0;
            Maximum = double.MaxValue;
        }

        #region Properties

        public double MinValue { get { return 0; } }

        public double MaxValue { get { return double.MaxValue; } }
        /// <summary>
        /// The lifted comparison is false for null, so null and 0 are never checked. With Minimum =
        /// 1, a value of 0.5 adds "Must be greater…", while 0 adds no error.
        /// </summary>
        public override void Validate()
        {
            if (value > 0)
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
        /// The null return tells callers to omit the entry. For example, with Minimum = 1 a value
        /// of 0 is treated like an unset value rather than an error.
        /// </summary>
        public RadAcceleration Model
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

        /// <summary> value in rad/s²
        /// represents value of <see cref="Model.Value"/>.
        /// </summary>
        [Range(0, double.MaxValue)]
        public double? Value
        {
            get { return value; }
            // There is no equality check, so every assignment rewrites the model. Validation runs
            // only for non-null input, and clearing the value leaves the model holding 0.
            set
            {
                this.value = value == null
                    ? value
                    : Math.Round(value.Value, 12);
                if (value.HasValue)
                {
                    Validate(() => Value);
                }
                // The model gets the rounded value the field keeps.
                model.Value = this.value.GetValueOrDefault();
            }
        }

        /// <summary>
        /// represents minimum value for acceleration in rad/s²
        /// </summary>
        public double Minimum { get; set; }

        /// <summary>
        /// represents maximum value for acceleration in rad/s²
        /// </summary>
        public double Maximum { get; set; }

        #endregion
    }
}
