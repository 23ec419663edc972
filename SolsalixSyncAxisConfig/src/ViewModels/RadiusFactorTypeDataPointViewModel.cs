using System.Globalization;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// One row of a radius-factor curve. Both values are nullable so that the blank entry row at the end
    /// of the list can be told apart from a point; only a row with both values is a point.
    /// </summary>
    public class RadiusFactorTypeDataPointViewModel : ObservableEntity
    {
        private CharacteristicCurveRadiusFactorTypeDataPoint model;
        private double? radius;
        private double? factor;

        /// <summary>
        /// A null model gives the blank entry row; its values stay null until the user types them.
        /// </summary>
        public RadiusFactorTypeDataPointViewModel(CharacteristicCurveRadiusFactorTypeDataPoint model)
            : base()
        {
            if (model != null)
            {
                this.radius = model.Radius;
                this.factor = model.Factor;
            }
            this.model = model ?? new CharacteristicCurveRadiusFactorTypeDataPoint();
        }

        public CharacteristicCurveRadiusFactorTypeDataPoint Model
        {
            get { return this.model; }
        }

        public double? Radius
        {
            get { return this.radius; }
            set
            {
                if (this.radius != value)
                {
                    this.radius = value;
                    OnNotifyPropertyChanged(() => Radius);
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
            get { return this.radius.HasValue && this.factor.HasValue; }
        }

        public bool IsEqual(RadiusFactorTypeDataPointViewModel other)
        {
            return other != null && this.radius == other.radius && this.factor == other.factor;
        }

        /// <summary>
        /// Only a specified row is written, so the model never receives half a point.
        /// </summary>
        public override void UpdateModel()
        {
            if (IsSpecified)
            {
                this.model.Radius = this.radius.Value;
                this.model.Factor = this.factor.Value;
            }
            base.UpdateModel();
        }

        /// <summary>
        /// "Radius,Factor" in the invariant culture, the form the paste accepts; null for a row that is
        /// not a point.
        /// </summary>
        public override string ToString()
        {
            if (!IsSpecified)
                return null;
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", this.radius.Value, this.factor.Value);
        }
    }
}
