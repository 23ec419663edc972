using System.ComponentModel;
using System.Windows;
using Solsalix.SyncAxisConfig.ViewModels;

namespace Solsalix.SyncAxisConfig
{
    /// <summary>
    /// The editor's window: the File menu and a tab per open configuration. The menu items
    /// without a command call the list's methods for the current configuration.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly ConfigurationListViewModel list = ConfigurationListViewModel.Instance;

        public MainWindow()
        {
            InitializeComponent();
            DataContext = list;
        }

        private void OnReload(object sender, RoutedEventArgs e)
        {
            if (list.Current != null)
                list.ReloadConfig(list.Current);
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            if (list.Current != null)
                list.Remove(list.Current);
        }

        private void OnCloseAll(object sender, RoutedEventArgs e)
        {
            list.RemoveAll();
        }

        private void OnCloseAllButThis(object sender, RoutedEventArgs e)
        {
            if (list.Current != null)
                list.RemoveAllButOne(list.Current);
        }

        private void OnOpenContainingFolder(object sender, RoutedEventArgs e)
        {
            if (list.Current != null)
                list.OpenContainingFolder(list.Current);
        }

        private void OnCopyFilePath(object sender, RoutedEventArgs e)
        {
            if (list.Current != null)
                list.GetFilepath(list.Current);
        }

        /// <summary>
        /// Closing asks to save each open configuration; Cancel on any of them keeps the window
        /// open.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (!list.RemoveAll())
                e.Cancel = true;
        }
    }
}
