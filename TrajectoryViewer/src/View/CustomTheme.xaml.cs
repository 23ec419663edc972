using System.Windows;

namespace TrajectoryViewer.View
{
    /// <summary>
    /// The chart theme registered as "White" by the main window.
    /// </summary>
    public partial class CustomTheme : ResourceDictionary
    {
        public CustomTheme()
        {
            InitializeComponent();
        }
    }
}
