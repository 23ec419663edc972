using System.Globalization;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// One row of a velocity-factor curve. Both values are nullable so that the blank entry row at the end
    /// of the list can be told apart from a point; only a row with both values is a point.
    /// </summary>
    public class VelocityFactorTypeDataPointViewModel : ObservableEntity
    {
        private CharacteristicCurveVelocityFactorTypeDataPoint model;
        private double? velocity;
        private double? factor;

        /// <summary>
        /// A null model gives the blank entry row; its values stay null until the user types them.
        /// </summary>
        public VelocityFactorTypeDataPointViewModel(CharacteristicCurveVelocityFactorTypeDataPoint model)
            : base()
        {
            if (model != null)
            {
                this.velocity = model.Velocity;
                this.factor = model.Factor;
            }
            this.model = model ?? new CharacteristicCurveVelocityFactorTypeDataPoint();
        }

        public CharacteristicCurveVelocityFactorTypeDataPoint Model
        {
            get { return this.model; }
        }

        public double? Velocity
        {
            get { return this.velocity; }
            set
            {
                if (this.velocity != value)
                {
                    this.velocity = value;
                    OnNotifyPropertyChanged(() => Velocity);
                    OnNotifyPropertyChanged(() => IsSpecified);
                }
            }
        }

        public double? Factor
        {
            get { return this.factor; }
            set
            {
                if (this.factor != value)
                {
                    this.factor = value;
                    OnNotifyPropertyChanged(() => Factor);
                    OnNotifyPropertyChanged(() => IsSpecified);
                }
            }
        }

        public bool IsSpecified
        {
            get { return this.velocity.HasValue && this.factor.HasValue; }
        }

        public bool IsEqual(VelocityFactorTypeDataPointViewModel other)
        {
            return other != null && this.velocity == other.velocity && this.factor == other.factor;
        }

        /// <summary>
        /// Only a specified row is written, so the model never receives half a point.
        /// </summary>
        public override void UpdateModel()
        {
            if (IsSpecified)
            {
                this.model.Velocity = this.velocity.Value;
                this.model.Factor = this.factor.Value;
            }
            base.UpdateModel();
        }

        /// <summary>
        /// "Velocity,Factor" in the invariant culture, the form the paste accepts; null for a row that is
        /// not a point.
        /// </summary>
        public override string ToString()
        {
            if (!IsSpecified)
                return null;
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", this.velocity.Value, this.factor.Value);
        }
    }
}
