/*
 * Holds a chart's title, its points and a validity flag with error text for the view to bind to;
 * assigning Points copies the incoming sequence into a new list and raises a change notification.
 */
using System.Collections.Generic;
using System.Linq;
using Solsalix.SyncAxisConfig.Mvvm;
using OxyPlot;
using System.Linq.Expressions;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class ChartViewModel:NotifyPropertyChangedEntity
    {
        List<DataPoint> points;

        public string Title { get; private set; }
        public bool IsValid { get; set; }
        public string ErrorText { get; set; }

        public ChartViewModel(string title)
        {
            Title=title;
        }

        public IEnumerable<DataPoint> Points
        {
            get{ return points; }
            set
            {
                if(points!=value)
                {
                    // Copying runs the query once, so later reads do not re-evaluate it against
                    // rows that may have changed.
                    points=value.ToList();
                    OnNotifyPropertyChanged(() => Points);
                }
                else
                if(points==value)
                {   // same object but items have been modified
                    points=(value ?? new DataPoint[]{}).ToList();
                    OnNotifyPropertyChanged(() => Points);
                }
            }
        }
    }
}
