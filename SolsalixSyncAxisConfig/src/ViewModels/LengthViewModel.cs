/*
 * Holds a length as a nullable value next to a Length model, so the value can be unset. The value
 * is copied from the model only when one is given; otherwise it stays null and a fresh Length is
 * created. Setting Value rounds it to 12 decimals, writes it to the model and raises a change
 * notice.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class LengthViewModel : ObservableEntity
    {
        #region fields
        
        private Length model;
        /// <summary>
        /// Null means "not specified"; IsSpecified reads this field, not the model.
        /// </summary>
        private Nullable<double> value = null;

        #endregion fields

        #region ctor

        public LengthViewModel(Length model, int hierarchyLevel)
            : base(hierarchyLevel)
        {
            if (model != null)
            {
                this.value = model.Value;
            }

            this.model = model ?? new Length();
        }

        #endregion ctor


        #region properties

        public Length Model
        {
            get { return this.model; }
        }

        public string Unit
        {
            get
            {
                return this.model.Unit;
            }
        }

        public Nullable<double> Value
        {
            get 
            {
                return this.value;
            }

            set
            {
                // The comparison runs before rounding. Setting 0.30000000000000004 while 0.3 is
                // stored counts as a change, rounds back to 0.3, and still notifies.
                if (value != this.value)
                {
                    // Rounding to 12 decimals trims floating-point noise, for example 0.1 + 0.2 =
                    // 0.30000000000000004 becomes 0.3.
                    this.value = value.HasValue ? Math.Round(value.Value, 12) : value;
                    // A cleared value is written to the model as 0, so the model alone cannot tell
                    // "unset" from zero.
                    Model.Value = this.value.GetValueOrDefault();
                    OnNotifyPropertyChanged(() => Value);
                }
            }
        }

        public bool IsSpecified
        {
            get
            {
                return this.value != null;
            }
        }

        public double MaxValue
        {
            get
            {
                return Double.MaxValue;
            }
        }

        /// <summary>
        /// MinValue (0) and MaxValue (Double.MaxValue) only report bounds; the Value setter does
        /// not enforce them.
        /// </summary>
        public double MinValue
        {
            get
            {
                return 0;
            }
        }

        #endregion properties
    }
}
