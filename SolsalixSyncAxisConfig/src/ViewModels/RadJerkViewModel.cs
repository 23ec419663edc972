/*
 * Handles an angular jerk in rad/s³ the same way as the other angular quantity editors. The
 * nullable value is rounded to 12 decimals and mirrored into a RadJerk model, with null stored as
 * 0. It is checked against Minimum and Maximum, and exposed through a Model getter that yields
 * null when the value should not be emitted.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System;
using System.ComponentModel.DataAnnotations;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class RadJerkViewModel : ObservableEntity
    {
        private RadJerk model;
        private double? value;

        /// <summary>
        /// Without a model the value starts as null, so Model returns null until a value is
        /// entered.
        /// </summary>
        public RadJerkViewModel(RadJerk model, int hierarchyLevel)
            : base(hierarchyLevel)
        {
            if (model != null)
                value = model.Value;
            this.model = model ?? new RadJerk();

            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);

            // Open defaults: anything from 0 up is allowed. MinValue and MaxValue are constants
            // and do not follow later changes to these bounds.
            Minimum = 0;
            Maximum = double.MaxValue;
        }

        #region Properties

        public double MinValue { get { return 0; } }

        public double MaxValue { get { return double.MaxValue; } }
        /// <summary>
        /// GetValueOrDefault maps null to 0, so both unset and zero values skip the range checks.
        /// With Maximum = 10, a value of 12 adds "Must be smaller…".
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
        /// Returns null either when nothing was entered, or when 0 was entered and Minimum is
        /// positive. In both cases the model would carry only the fallback 0.
        /// </summary>
        public RadJerk Model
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

        /// <summary> value in rad/s³
        /// represents value of <see cref="Model.Value"/>.
        /// </summary>
        [Range(0, double.MaxValue)]
        public double? Value
        {
            get { return value; }
            // Each assignment rounds, validates non-null input and overwrites the model. For
            // example, 2.0000000000004 is stored as 2.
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
        /// represents minimum value for jerk in rad/s³
        /// </summary>
        public double Minimum { get; set; }

        /// <summary>
        /// represents maximum value for jerk in rad/s³
        /// </summary>
        public double Maximum { get; set; }

        #endregion
    }
}
