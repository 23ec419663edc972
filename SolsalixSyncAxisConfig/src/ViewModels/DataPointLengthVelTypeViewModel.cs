using System.Globalization;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// One row of a length-velocity curve. Both values are nullable so that the blank entry row at the end
    /// of the list can be told apart from a point; only a row with both values is a point.
    /// </summary>
    public class DataPointLengthVelTypeViewModel : ObservableEntity
    {
        private DataPointLengthVelType model;
        private double? length;
        private double? velocity;

        /// <summary>
        /// A null model gives the blank entry row; its values stay null until the user types them.
        /// </summary>
        public DataPointLengthVelTypeViewModel(DataPointLengthVelType model)
            : base()
        {
            if (model != null)
            {
                this.length = model.Length;
                this.velocity = model.Velocity;
            }
            this.model = model ?? new DataPointLengthVelType();
        }

        public DataPointLengthVelType Model
        {
            get { return this.model; }
        }

        public double? Length
        {
            get { return this.length; }
            set
            {
                if (this.length != value)
                {
                    this.length = value;
                    OnNotifyPropertyChanged(() => Length);
                    OnNotifyPropertyChanged(() => IsSpecified);
                }
            }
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

        public bool IsSpecified
        {
            get { return this.length.HasValue && this.velocity.HasValue; }
        }

        public bool IsEqual(DataPointLengthVelTypeViewModel other)
        {
            return other != null && this.length == other.length && this.velocity == other.velocity;
        }

        /// <summary>
        /// Only a specified row is written, so the model never receives half a point.
        /// </summary>
        public override void UpdateModel()
        {
            if (IsSpecified)
            {
                this.model.Length = this.length.Value;
                this.model.Velocity = this.velocity.Value;
            }
            base.UpdateModel();
        }

        /// <summary>
        /// "Length,Velocity" in the invariant culture, the form the paste accepts; null for a row that is
        /// not a point.
        /// </summary>
        public override string ToString()
        {
            if (!IsSpecified)
                return null;
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", this.length.Value, this.velocity.Value);
        }
    }
}
