using System.Windows;
using TrajectoryViewer.ViewModel;

namespace TrajectoryViewer.View
{
    /// <summary>
    /// Interaction logic for SplashScreenWindow.xaml; shows the title and version of the viewer.
    /// </summary>
    public partial class SplashScreenWindow : Window
    {
        public SplashScreenWindow()
        {
            DataContext = TrajectoryViewerViewModel.Instance;
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
