using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TrajectoryViewer.Model;
using TrajectoryViewer.ViewModel;

namespace TrajectoryViewer.View
{
    /// <summary>
    /// Interaction logic for InputSettings.xaml: shows the previewed files, lets the user crop
    /// them and choose the reduction and display options, then loads or appends them and closes
    /// once the load has ended. Closing it any other way cancels the load.
    /// </summary>
    public partial class InputSettings : Window
    {
        private readonly TrajectoryViewerViewModel _viewModel = TrajectoryViewerViewModel.Instance;
        private List<ConfigInfoStruct> _fileList;
        private bool _loading;

        public InputSettings()
        {
            DataContext = _viewModel;
            InitializeComponent();
            rbDouglasPeucker.IsChecked = _viewModel.DataReductionMode == DataReductionMode.DouglasPeucker;
        }

        public void SetFileList(List<ConfigInfoStruct> fileList)
        {
            _fileList = fileList;
            FileGrid.ItemsSource = fileList;
        }

        private void ReductionNone_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.DataReductionMode = DataReductionMode.None;
        }

        private void ReductionNthLine_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.DataReductionMode = DataReductionMode.NthLine;
        }

        private void ReductionDouglasPeucker_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.DataReductionMode = DataReductionMode.DouglasPeucker;
        }

        private async void Load_Click(object sender, RoutedEventArgs e)
        {
            // Taking the focus commits a value still being typed, also when Enter pressed Load.
            ((Button)sender).Focus();
            FileGrid.CommitEdit(DataGridEditingUnit.Row, true);
            // The files were previewed with the options of that moment; the ones chosen here
            // replace them.
            foreach (ConfigInfoStruct config in _fileList)
            {
                config.EveryNthLine = _viewModel.DataReductionMode == DataReductionMode.NthLine ? _viewModel.NthLine : 1;
                config.DataReductionTolerance = _viewModel.DataReductionMode == DataReductionMode.DouglasPeucker ? _viewModel.ReductionTolerance : 0;
                config.AccurateLimits = _viewModel.AccurateLimitsChecked;
                config.AccuratePositions = _viewModel.LaserDelayShift;
                config.ShowLaserSwitch = _viewModel.ShowLaserSwitchOffset;
                config.ShowPreTrigger = _viewModel.ShowLaserPreTrigger;
            }
            _loading = true;
            _viewModel.LoadClickEnabled = false;
            // The caller runs AfterLoadSetup once this window has closed, so it waits for the load.
            await _viewModel.OpenFile(_fileList, sender == AppendButton);
            _loading = false;
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing during a load cancels it: Cancel_Click sets FileReadCancel, so AfterLoadSetup
            // leaves the view as it is. The window stays open until OpenFile has returned.
            if (_loading)
            {
                _viewModel.Cancel_Click();
                e.Cancel = _loading;
            }
            base.OnClosing(e);
        }
    }
}
