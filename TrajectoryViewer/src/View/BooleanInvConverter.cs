using System.Windows;

namespace TrajectoryViewer.View
{
    /// <summary>
    /// Converts a boolean into its invert equivalent.
    /// </summary>
    public sealed class BooleanInvConverter : BooleanConverter<bool>
    {
        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public BooleanInvConverter() : base(false, true) { }
    }
}
