/*
 * Presents the four entries of a 2x2 matrix entity to the view. Each getter rounds its entry to 12
 * decimal places, while each setter stores the entered value unrounded. The entity's property
 * changes are forwarded by name.
 */
using System;
using System.ComponentModel.DataAnnotations;

using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class DoubleMatrix2x2TypeViewModel : ObservableEntity
    {
        private DoubleMatrix2x2Type model;
        /// <summary>
        /// Number of decimal places kept by the getters. For example, a stored 0.30000000000000004
        /// reads back as 0.3, which keeps binary floating-point noise out of the display.
        /// </summary>
        private const int roundLength = 12;

        public DoubleMatrix2x2TypeViewModel(DoubleMatrix2x2Type model, int hierarchyLevel) : base (hierarchyLevel)
        {
            this.model = model ?? new DoubleMatrix2x2Type();
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
        }

        public DoubleMatrix2x2Type Model
        {
            get { return this.model; }
        }

        public double T11
        {
            get { return Math.Round(model.T11, roundLength); }
            set { this.model.T11 = value; }
        }
        public double T12
        {
            get { return Math.Round(model.T12, roundLength); }
            set { this.model.T12 = value; }
        }
        public double T21
        {
            get { return Math.Round(model.T21, roundLength); }
            set { this.model.T21 = value; }
        }
        public double T22
        {
            get { return Math.Round(model.T22, roundLength); }
            set { this.model.T22 = value; }
        }
    }
}
