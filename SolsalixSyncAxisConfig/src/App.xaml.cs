using System.IO;
using System.Windows;
using Solsalix.SyncAxisConfig.Properties;
using Solsalix.SyncAxisConfig.ViewModels;

namespace Solsalix.SyncAxisConfig
{
    /// <summary>
    /// The editor's start: opens the main window and the files named on the command line, and
    /// keeps the user settings when it ends.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            foreach (var fileName in e.Args)
            {
                if (File.Exists(fileName))
                    ConfigurationListViewModel.Instance.OpenFile(fileName);
            }
        }

        private void OnExit(object sender, ExitEventArgs e)
        {
            Settings.Default.Save();
        }
    }
}
