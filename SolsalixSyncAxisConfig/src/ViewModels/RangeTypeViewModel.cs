/*
 * Edits a min/max pair held in a RangeType model. Both bounds are rounded to 12 decimals on write,
 * and model change events are re-raised under the same names. Validation adds an ordering rule on
 * top of the base checks.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class RangeTypeViewModel : ObservableEntity
    {
        private RangeType model;

        public RangeTypeViewModel(RangeType model, int hierarchyLevel)
            : base(hierarchyLevel)
        {
            this.model = model ?? new RangeType();

            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
        }

        #region Properties

        /// <summary>
        /// The ordering check runs only when the base checks pass, and its error is filed under
        /// Max. Min = 5 with Max = 3 fails, while Min = Max = 3 passes.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (base.IsValid() && Min > Max)
            {
                AddError(
                    "Max",
                    String.Format("The right value must not be less then the left value"));
            }
        }

        public RangeType Model
        {
            get { return model; }
        }

        public string Unit
        {
            get { return model.Unit; }
        }

        public double Max
        {
            get
            {
                return model.Max;
            }

            // Rounds before storing, so 1.0000000000001 is kept as 1. There is no change check, so
            // each write reaches the model.
            set
            {
                model.Max = Math.Round(value, 12);
            }
        }

        public double Min
        {
            get
            {
                return model.Min;
            }

            set
            {
                model.Min = Math.Round(value, 12);
            }
        }

        #endregion
    }
}
