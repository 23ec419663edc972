/*
 * Holds the user's display choices: three on/off flags plus the selected jump, view, axis and
 * device types, as plain properties.
 */
namespace TrajectoryViewer.ViewModel
{
    public class Options
    {
        public bool LaserControlParameter1 { get; set; }
        public bool LaserControlParameter2 { get; set; }
        public bool DataReduction { get; set; }

        public JumpType Jumps { get; set; }
        public ViewType View { get; set; }
        public AxisType Axis { get; set; }
        public DeviceType Device { get; set; }
    }
}
