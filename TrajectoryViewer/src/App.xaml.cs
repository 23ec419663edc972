using System.Windows;

namespace TrajectoryViewer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The command-line arguments; the view model reads them while the main window is created.
        /// </summary>
        public static string[] Args { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Args are kept before the StartupUri window, and with it the view model, is created.
            Args = e.Args;
            base.OnStartup(e);
        }
    }
}
