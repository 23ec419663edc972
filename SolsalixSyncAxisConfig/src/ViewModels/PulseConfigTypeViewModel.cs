/*
 * Wraps a PulseConfigType model so a view can bind to its unit, half period and pulse length.
 * Every PropertyChanged from the model is re-raised under the same property name. A null model is
 * replaced by a new default one, so the model is never null.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class PulseConfigTypeViewModel : ObservableEntity
    {
        private PulseConfigType model;

        public PulseConfigTypeViewModel(
            PulseConfigType model,
            string objectPath,
            int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new PulseConfigType();
            this.model.PropertyChanged += (x, e) =>
                OnNotifyPropertyChanged(e.PropertyName);
        }

        #region Properties

        public PulseConfigType Model
        {
            get { return model; }
        }

        public string Unit
        {
            get { return model.Unit; }
        }

        /// <summary>
        /// Reads and writes go straight to the model without rounding or range checks. Change
        /// notification comes only from the forwarded model event.
        /// </summary>
        public double HalfPeriod
        {
            get
            {
                return model.HalfPeriod;
            }

            set
            {
                model.HalfPeriod = value;
            }
        }

        public double PulseLength
        {
            get { return model.PulseLength; }
            set { model.PulseLength = value; }
        }

        #endregion
    }
}
