/*
 * Adapts a length-velocity curve entity for editing as a list of row view models with a live
 * chart. The constructor loads the entity's points through Undo, then AddNew adds a blank trailing
 * row for typing new values. Changes to the list or to a row's values refresh the chart and re-run
 * the ordering rules, and a row emptied in the middle is dropped. UpdateModel writes back only
 * filled, valid rows, and Undo reloads the rows from the entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using OxyPlot;


namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class CharacteristicCurveLengthVelTypeViewModel:ObservableEntity
    {
        #region Chart
        ChartViewModel chart;

        public ChartViewModel Chart
        {
            get
            {
                // Points are rebuilt on every read, so a binding always sees the current rows;
                // ValidateDataPoints also goes through this getter, which creates the chart if
                // needed.
                UpdateChart();
                return chart;
            }
        }

        void UpdateChart()
        {
            if(chart==null)
                chart=new ChartViewModel("Length-Velocity Chart");
            // Rows without IsSpecified, such as the blank trailing row, are left out of the
            // plotted points.
            chart.Points=DataPoint.Where(x=>x!=null && x.IsSpecified).Select(x=>new DataPoint(x.Length.Value,x.Velocity.Value));
        }        
        #endregion

        #region Entity
        CharacteristicCurveLengthVelType model;

        public CharacteristicCurveLengthVelType Model { get { return model; } }
        #endregion

        #region DataPoint
        ObservableCollectionEx<DataPointLengthVelTypeViewModel> dataPoint;

        /// <summary>
        /// Handlers are attached before Undo loads the rows, so loading already refreshes the chart
        /// and validation.
        /// </summary>
        public CharacteristicCurveLengthVelTypeViewModel(CharacteristicCurveLengthVelType model,int hierarchyLevel):base(hierarchyLevel)
        {
            // A null entity is replaced by an empty one, so later reads of its members need no
            // null checks.
            this.model=model ?? new CharacteristicCurveLengthVelType();
            dataPoint=new ObservableCollectionEx<DataPointLengthVelTypeViewModel>();
            dataPoint.CollectionChanged+=DataPoint_CollectionChanged;
            dataPoint.ItemChanged+=DataPoint_ItemChanged;
            Undo();
            AddNew();
            // Entity property changes are re-raised under the same property name on this view
            // model.
            this.model.PropertyChanged+=Item_PropertyChanged;
        }

        private void DataPoint_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateChart();
            ValidateDataPoints();
        }

        /// <summary>
        /// When both values of a row are cleared, it is removed unless it is the trailing row.
        /// Edits to other rows redraw the chart. For example, filling length 5 and velocity 100
        /// into the trailing row makes it specified, so the check below appends a fresh blank row.
        /// </summary>
        private void DataPoint_ItemChanged(object sender, ObservableCollectionEx<DataPointLengthVelTypeViewModel>.ItemChangedEventArgs e)
        {
            var item=e.Item;
            if(item!=null)
            {
                if(!item.Length.HasValue && !item.Velocity.HasValue)
                {
                    if(item!=dataPoint.LastOrDefault())
                    {   // item is empty and is not the last item in the data points collection, so remove it!
                        dataPoint.Remove(item);
                        UpdateChart();
                    }
                }
                else
                if(item!=dataPoint.LastOrDefault())
                    UpdateChart();
            }
            if(dataPoint.Count==0 || dataPoint[dataPoint.Count-1].IsSpecified)
                AddNew();
            ValidateDataPoints();
        }

        private void ValidateDataPoints()
        {
            // Validity starts from the point-count rule; the ordering loop below can only clear
            // it, never set it.
            Chart.IsValid=dataPoint.Count(x=>x.IsSpecified)>=2;
            // Each fully filled row is checked against the last fully filled row before it. For
            // example, lengths 1, 2, 3 with velocities 100, 80, 80 pass. Lengths 2 then 2 fail, and
            // so do velocities 80 then 90.
            if(dataPoint.Count>2)
                for(int i=1; i<dataPoint.Count; i++)
                {
                    // The comparison row is the last specified row before index i, so blank or
                    // half-filled rows in between are skipped.
                    var previous=dataPoint.Take(i).LastOrDefault(x=>x.IsSpecified);
                    if(previous!=null && dataPoint[i].Length.HasValue && dataPoint[i].Velocity.HasValue)
                    {
                        if(dataPoint[i].Length.Value<=previous.Length.Value ||
                            dataPoint[i].Velocity.Value>previous.Velocity.Value)
                        {
                            Chart.IsValid=false;
                            break;
                        }
                    }
                }
            // One message lists all three rules, whichever of them failed.
            if(!Chart.IsValid)
                Chart.ErrorText="1) Must have at least 2 points.\n"+
                    "2) Length values must be unique and ascend.\n"+
                    "3) Velocity values must not ascend.";
        }


        public void AddNew()
        {
            // Adds a row only when the list is empty or its last row is filled, so calling this
            // repeatedly never stacks up blank rows, and a half-filled middle row does not stop new
            // entries.
            if(dataPoint.Count==0 || dataPoint[dataPoint.Count-1].IsSpecified)
                dataPoint.Add(new DataPointLengthVelTypeViewModel(null));
        }

        /// <summary>
        /// Each row writes its values to its own model first, and only then are the models of
        /// specified, valid rows collected, so blank and invalid rows are dropped from the saved
        /// array.
        /// </summary>
        public override void UpdateModel()
        {
            foreach(DataPointLengthVelTypeViewModel x in dataPoint)
                x.UpdateModel();
            model.DataPoint=dataPoint.Where(x=>x.IsSpecified && x.IsValid()).Select(x=>x.Model).ToArray();
            base.UpdateModel();
        }

        #endregion DataPoint

        #region Methods
        /// <summary>
        /// Rebuilds the rows from the entity's array, discarding unsaved edits; a null array gives
        /// an empty list.
        /// </summary>
        public void Undo()
        {
            dataPoint.Clear();
            dataPoint.AddRange(model.DataPoint!=null ? model.DataPoint.Select(x=>new DataPointLengthVelTypeViewModel(x)) : new List<DataPointLengthVelTypeViewModel>());
        }
        /// <summary>
        /// Unlike ValidateDataPoints, this checks only the count of specified, valid rows, not
        /// their ordering.
        /// </summary>
        public override bool IsValid()
        {
            if(!base.IsValid())
                return false;

            if(dataPoint.Count(x=>x.IsSpecified && x.IsValid())<2) // require at least 2 data points
            {
                AddError("DataPoint","Must contain a minimum of 2 data points");
                return false;
            }

            return true;
        }

        public string Unit { get{ return model.Units; } }
        
        public ObservableCollectionEx<DataPointLengthVelTypeViewModel> DataPoint { get{ return dataPoint; } }

        /// <summary>
        /// Specified rows are joined with "; ", skipping rows whose text is null; two rows give "a;
        /// b".
        /// </summary>
        public string ValueAsString
        {
            get { return string.Join("; ",dataPoint.Where(x=>x.IsSpecified).Select(x=>x.ToString()).Where(x=>x!=null)); }
        }
        #endregion Methods

        #region Event Handlers
        private void Item_PropertyChanged(object x,PropertyChangedEventArgs e)
        {
            OnNotifyPropertyChanged(e.PropertyName);
        }
        #endregion
    }
}
