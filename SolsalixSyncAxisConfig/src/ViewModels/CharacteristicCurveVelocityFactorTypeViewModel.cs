/*
 * Holds a characteristic curve's velocity-factor points as an editable list of row view models
 * with a blank row at the end for new input, and redraws a chart of the filled rows when the list
 * or a row changes. Edits go straight into the list. UpdateModel copies the filled, valid rows
 * back into the model, and Undo rebuilds the list from the model. EditPoints opens a dialog on the
 * live list and then either commits or reverts it. Property changes of the model are re-raised
 * under the same name.
 */
using System.Collections.Generic;
using System.Linq;

using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using OxyPlot;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Input;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class CharacteristicCurveVelocityFactorTypeViewModel : ObservableEntity
    {
        private ChartViewModel chart;
        private CharacteristicCurveVelocityFactorType model;
        private ObservableCollectionEx<VelocityFactorTypeDataPointViewModel> dataPoint;

        /// <summary>
        /// The collection handlers are attached before Undo loads the rows, so the list changes
        /// made during loading already reach UpdateChart. AddNew runs after loading so the blank
        /// entry row comes after the stored points. A null model is replaced by an empty one, so
        /// later reads of model need no null check.
        /// </summary>
        public CharacteristicCurveVelocityFactorTypeViewModel(CharacteristicCurveVelocityFactorType model, int hierarchyLevel) : base(hierarchyLevel)
        {
            this.model = model ?? new CharacteristicCurveVelocityFactorType();
            dataPoint = new ObservableCollectionEx<VelocityFactorTypeDataPointViewModel>();
            dataPoint.CollectionChanged += DataPoint_CollectionChanged;
            dataPoint.ItemChanged += DataPoint_ItemChanged;
            Undo();
            AddNew();
            this.model.PropertyChanged += DataPoint_PropertyChanged;
        }

        private void DataPoint_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateChart();
        }

        /// <summary>
        /// A row emptied of both velocity and factor is removed unless it is the last row, which
        /// stays as the entry slot. Edits to the last row do not redraw here. Once that row becomes
        /// specified, the check below appends a new blank row, and that collection change redraws
        /// the chart.
        /// </summary>
        private void DataPoint_ItemChanged(object sender, ObservableCollectionEx<VelocityFactorTypeDataPointViewModel>.ItemChangedEventArgs e)
        {
            VelocityFactorTypeDataPointViewModel item = e.Item;
            if (item != null)
            {
                if (item.Factor == null && item.Velocity == null && item != dataPoint.LastOrDefault())
                {
                    dataPoint.Remove(item);
                    UpdateChart();
                }
                else if (item != dataPoint.LastOrDefault())
                {
                    UpdateChart();
                }
            }
            // If the removal emptied the list or the edited last row is now specified, a fresh
            // blank row is appended.
            if (dataPoint.Count == 0 || dataPoint[dataPoint.Count - 1].IsSpecified)
            {
                AddNew();
            }
        }

        /// <summary>
        /// Recomputes the points on every read, so a reader gets a chart that matches the current
        /// rows, and creates the chart on first use.
        /// </summary>
        public ChartViewModel Chart
        {
            get
            {
                UpdateChart();
                return chart;
            }
        }

        private void UpdateChart()
        {
            if (chart == null)
                chart = new ChartViewModel("Velocity-Factor Chart");

            // Only specified rows are plotted. The .Value reads rely on a specified row having
            // both velocity and factor set.
            chart.Points = dataPoint
                .Where(x => x != null && x.IsSpecified)
                .Select(x => new DataPoint(x.Velocity.Value, x.Factor.Value));
        }

        public CharacteristicCurveVelocityFactorType Model
        {
            get
            {
                return model;
            }
        }
        public bool Enabled
        {
            get
            {
                return model.Enabled;
            }
            set
            {
                model.Enabled = value;
            }
        }

        public void AddNew()
        {
            // Adds a blank row only when the list is empty or its last row is filled, so repeated
            // calls never stack empty rows and a half-filled middle row cannot block the entry slot.
            if (dataPoint.Count == 0 || dataPoint[dataPoint.Count - 1].IsSpecified)
            {
                dataPoint.Add(new VelocityFactorTypeDataPointViewModel(null));
            }
        }
        /// <summary>
        /// Rows write their own models first. Only rows that are both specified and valid go into
        /// the model array, so the blank entry row and invalid rows are not stored.
        /// </summary>
        public override void UpdateModel()
        {
            foreach (VelocityFactorTypeDataPointViewModel i in dataPoint)
            {
                i.UpdateModel();
            }
            model.DataPoint = dataPoint
                .Where(x => x.IsSpecified && x.IsValid())
                .Select(x => x.Model)
                .ToArray();
            base.UpdateModel();
        }

        /// <summary>
        /// Discards edits by rebuilding the rows from the model's points, or leaves the list empty
        /// if there are none. No blank row is added here, so callers call AddNew, as the
        /// constructor does afterwards and EditPoints does at its start.
        /// </summary>
        public void Undo()
        {
            dataPoint.Clear();
            dataPoint.AddRange(model.DataPoint != null ? 
                model.DataPoint.Select(x => new VelocityFactorTypeDataPointViewModel(x)) : 
                new List<VelocityFactorTypeDataPointViewModel>());
        }

        public override bool IsValid()
        {
            if (!base.IsValid())
                return false;
            return true;
        }
        public string Unit
        {
            get
            {
                return model.VelocityUnit;
            }
        }
        public ObservableCollectionEx<VelocityFactorTypeDataPointViewModel> DataPoint
        {
            get
            {
                return dataPoint;
            }
        }
        /// <summary>
        /// Two specified rows give "A; B", and no specified rows give an empty string.
        /// </summary>
        public string ValueAsString
        {
            get
            {
                return string.Join("; ", dataPoint.Where(x => x.IsSpecified).Select(x => x.ToString()).Where(x => x != null));
            }
        }

        private RelayCommand editPointsCommand;
        /// <summary>
        /// Gets the EditPointsCommand command.
        /// </summary>
        public ICommand EditPointsCommand
        {
            get
            {
                if (this.editPointsCommand == null)
                {
                    this.editPointsCommand = new RelayCommand(EditPoints, x => true);
                }

                return this.editPointsCommand;
            }
        }
        /// <summary>
        /// The dialog edits the live row collection, so a cancelled dialog needs Undo to throw
        /// those edits away. On acceptance the rows are written to the model, and a notification
        /// with no property name refreshes all bindings.
        /// </summary>
        private void EditPoints(object param)
        {
            this.AddNew();
            if (DialogService.ShowEditVelocityFactorsDialog(DataPoint, Chart, "Edit Velocity Factor Points") == true)
            {
                this.UpdateModel();
                this.OnNotifyPropertyChanged(null);
            }
            else
            {
                this.Undo();
            }
        }

        public string ToolTip
        {
            get
            {
                return "The VelocityFactor is a scaling factor that is multiplied to the output value of that specific Channel dependent on the spot velocity of the laser beam.";
            }
        }

        void DataPoint_PropertyChanged(object x, PropertyChangedEventArgs e)
        {
            this.OnNotifyPropertyChanged(e.PropertyName);
        }
    }
}
