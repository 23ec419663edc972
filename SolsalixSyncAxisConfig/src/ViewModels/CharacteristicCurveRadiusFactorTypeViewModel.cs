/*
 * Lets the user edit the radius-factor curve as a list of row view models, keeps a chart of
 * completed rows in step, and writes rows back to the entity only when an edit is confirmed. Adds,
 * removes and item changes in the row collection refresh the chart, and a blank row is kept at the
 * end as the entry slot. Undo rebuilds rows from the entity's DataPoint array, UpdateModel does
 * the reverse, and EditPoints picks between them by the dialog's result.
 */
using OxyPlot;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class CharacteristicCurveRadiusFactorTypeViewModel
        : ObservableEntity
    {
        private ChartViewModel chart;
        private CharacteristicCurveRadiusFactorType model;
        /// <summary>
        /// Rows shown in the edit dialog; the last one is normally a blank entry row that is never
        /// written to the entity.
        /// </summary>
        private ObservableCollectionEx<RadiusFactorTypeDataPointViewModel> dataPoint;

        public CharacteristicCurveRadiusFactorTypeViewModel(CharacteristicCurveRadiusFactorType model, int hierarchyLevel) : base(hierarchyLevel)
        {
            this.model = model ?? new CharacteristicCurveRadiusFactorType();
            this.dataPoint = new ObservableCollectionEx<RadiusFactorTypeDataPointViewModel>();
            // Handlers are attached before Undo fills the list, so the initial load already
            // refreshes the chart.
            this.dataPoint.CollectionChanged += DataPoint_CollectionChanged;
            this.dataPoint.ItemChanged += DataPoint_ItemChanged;
            Undo();
            AddNew();
            this.model.PropertyChanged += Item_PropertyChanged;
        }

        private void DataPoint_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateChart();
        }

        /// <summary>
        /// Clearing both radius and factor of any row but the last removes it, e.g. rows [A, B,
        /// blank] become [A, blank] when B is emptied; edits to the last row do not refresh the
        /// chart here.
        /// </summary>
        private void DataPoint_ItemChanged(object sender, ObservableCollectionEx<RadiusFactorTypeDataPointViewModel>.ItemChangedEventArgs e)
        {
            var changedData = e.Item;
            if (changedData != null)
            {
                if (changedData.Factor == null && changedData.Radius == null && (changedData != this.dataPoint.LastOrDefault()))
                {
                    this.dataPoint.Remove(changedData);
                    UpdateChart();
                }
                else if (changedData != this.dataPoint.LastOrDefault())
                {
                    UpdateChart();
                }
            }
            // Once the last row is filled a new blank row follows it, so filling the entry row
            // always leaves another behind.
            if (this.dataPoint.Count == 0 || this.dataPoint[this.dataPoint.Count - 1].IsSpecified)
            {
                AddNew();
            }
        }

        public bool Enabled
        {
            get => this.model.Enabled;
            set { this.model.Enabled = value; }
        }

        public ChartViewModel Chart
        {
            get
            {
                // Reading Chart rebuilds its points first, creating the chart on first use.
                UpdateChart();
                return this.chart;
            }
        }

        private void UpdateChart()
        {
            if (this.chart == null)
            {
                this.chart = new ChartViewModel("Radius-Factor Chart");
            }
            // Only rows with IsSpecified are plotted, as (radius, factor) points in list order.
            chart.Points = this.dataPoint.Where(x => x != null && x.IsSpecified).Select(x => new DataPoint(x.Radius.Value, x.Factor.Value));
        }

        public CharacteristicCurveRadiusFactorType Model => this.model;

        public void AddNew()
        {
            // Adds a blank row only when the list is empty or its last row is filled, so repeated
            // calls never stack empty rows and a half-filled middle row cannot block the entry slot.
            if (this.dataPoint.Count == 0 || this.dataPoint[this.dataPoint.Count - 1].IsSpecified)
            {
                this.dataPoint.Add(new RadiusFactorTypeDataPointViewModel(null));
            }
        }

        public override void UpdateModel()
        {
            foreach (RadiusFactorTypeDataPointViewModel dataPoint in this.dataPoint)
            {
                dataPoint.UpdateModel();
            }
            // Each row commits its own state first; then only specified, valid rows become the
            // entity's array, dropping the entry row and any invalid row.
            this.model.DataPoint = this.dataPoint.Where(x => x.IsSpecified && x.IsValid()).Select(x => x.Model).ToArray();
            base.UpdateModel();
        }

        public void Undo()
        {
            // Discards every row, the entry row included, and rebuilds from the entity; a null
            // DataPoint gives an empty list and no blank row is added here.
            this.dataPoint.Clear();
            this.dataPoint.AddRange(this.model.DataPoint != null ? this.model.DataPoint.Select(x => new RadiusFactorTypeDataPointViewModel(x)) : new List<RadiusFactorTypeDataPointViewModel>());
        }

        public override bool IsValid()
        {
            if (!base.IsValid())
            {
                return false;
            }
            return true;
        }

        public string Unit => this.model.RadiusUnit;

        public ObservableCollectionEx<RadiusFactorTypeDataPointViewModel> DataPoint => this.dataPoint;

        /// <summary>
        /// Rows whose ToString returns null are skipped.
        /// </summary>
        public string ValueAsString => string.Join("; ", this.dataPoint.Where(x => x.IsSpecified).Select(x => x.ToString()).Where(x => x != null));

        private void Item_PropertyChanged(object x, PropertyChangedEventArgs e)
        {
            OnNotifyPropertyChanged(e.PropertyName);
        }

        private RelayCommand editPointsCommand;
        public ICommand EditPointsCommand
        {
            get
            {
                if (this.editPointsCommand == null)
                {
                    // Created once on first read and always executable.
                    this.editPointsCommand = new RelayCommand(EditPoints, x => true);
                }
                return this.editPointsCommand;
            }
        }

        private void EditPoints(object param)
        {
            // Ensures the entry row exists before the dialog opens, since DataPoint itself is
            // handed to the dialog.
            AddNew();
            // A result of false or null counts as cancel, and Undo then rebuilds the rows from the
            // last committed entity, discarding the dialog's edits.
            if (DialogService.ShowEditRadiusFactorsDialog(DataPoint, Chart, "Edit Radius Factor Points") == true)
            {
                UpdateModel();
                // A null name announces that everything changed; the channel base takes a null
                // name from this child as the cue to store this entity on the channel entity.
                OnNotifyPropertyChanged(null);
            }
            else
            {
                Undo();
            }
        }

        public string ToolTip => "The RadiusFactor is a scaling factor that is multiplied to the output value of that specific Channel dependent on the excursion radius of the laser beam.";
    }
}
