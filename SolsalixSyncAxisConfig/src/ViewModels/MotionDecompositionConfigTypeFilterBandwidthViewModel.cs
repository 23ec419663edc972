/*
 * Holds a filter bandwidth value for editing. The value is copied from the model at construction;
 * without a model it starts at 0 and a fresh model is created. Setting Value rounds it to 12
 * decimals, writes it to the model and notifies listeners. Validate adds an error when the value
 * is zero or negative.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
namespace Solsalix.SyncAxisConfig.ViewModels {
    public class MotionDecompositionConfigTypeFilterBandwidthViewModel : ObservableEntity {
        #region fields

        private MotionDecompositionConfigTypeFilterBandwidth model;

        /// <summary>
        /// Starts at 0 when no model is given, so a fresh instance fails Validate until a positive
        /// value is set.
        /// </summary>
        private double value;

        #endregion fields

        #region ctor

        public MotionDecompositionConfigTypeFilterBandwidthViewModel(MotionDecompositionConfigTypeFilterBandwidth model, int hierarchyLevel)
            : base(hierarchyLevel) {
            if (model != null) {
                this.value = model.Value;
            }

            this.model = model ?? new MotionDecompositionConfigTypeFilterBandwidth();
        }

        #endregion ctor


        #region properties

        public MotionDecompositionConfigTypeFilterBandwidth Model {
            get { return this.model; }
        }

        public string Unit {
            get {
                return this.model.Unit;
            }
        }


        public double Value {
            get {
                return this.value;
            }

            set {
                // The comparison happens before rounding, so a value that rounds to the current
                // one still counts as a change and notifies.
                if (value != this.value) {
                    this.value = Math.Round(value, 12);
                    // The model gets the value rounded to 12 decimals, as the view model keeps it.
                    Model.Value = this.value;
                    OnNotifyPropertyChanged(() => Value);
                }
            }
        }

        /// <summary>
        /// The base rules run first, and then the bandwidth check adds its error under the key
        /// "Value".
        /// </summary>
        public override void Validate() {
            base.Validate();
            // MinValue reports 0, but 0 itself is rejected here, so the accepted range is open at
            // zero.
            if (Value <= 0) {
                AddError("Value", "Value must be greater then 0");
            }
        }



        public double MaxValue {
            get {
                return Double.MaxValue;
            }
        }

        public double MinValue {
            get {
                return 0;
            }
        }

        #endregion properties
    }
}
