/*
 * Holds six on/off switches for the chart tooltip; each setter stores its value and then raises
 * PropertyChanged with the property's name, also when the value has not changed, so bound controls
 * and other listeners refresh.
 */
using System.ComponentModel;

namespace TrajectoryViewer.ViewModel
{
    /// <summary>
    /// What the chart tooltip shows; the tracker popup edits these.
    /// </summary>
    public class TrackerOptions : INotifyPropertyChanged
    {
        private bool _enableTracker;
        private bool _pathVelocity;
        private bool _laserControlParameter1;
        private bool _laserControlParameter2;
        private bool _laserOn;
        private bool _jobFunction;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool EnableTracker { get { return _enableTracker; } set { _enableTracker = value; OnPropertyChanged("EnableTracker"); } }
        public bool PathVelocity { get { return _pathVelocity; } set { _pathVelocity = value; OnPropertyChanged("PathVelocity"); } }
        public bool LaserControlParameter1 { get { return _laserControlParameter1; } set { _laserControlParameter1 = value; OnPropertyChanged("LaserControlParameter1"); } }
        public bool LaserControlParameter2 { get { return _laserControlParameter2; } set { _laserControlParameter2 = value; OnPropertyChanged("LaserControlParameter2"); } }
        public bool LaserOn { get { return _laserOn; } set { _laserOn = value; OnPropertyChanged("LaserOn"); } }
        public bool JobFunction { get { return _jobFunction; } set { _jobFunction = value; OnPropertyChanged("JobFunction"); } }

        /// <summary>
        /// The names passed in are plain strings, so renaming a property without its string leaves
        /// bindings to it without updates.
        /// </summary>
        private void OnPropertyChanged(string propertyChanged)
        {
            // With no subscriber the event is null and nothing is raised; the null-conditional
            // reads the handler once before invoking it.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyChanged));
        }
    }
}
