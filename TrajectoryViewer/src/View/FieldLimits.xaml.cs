/*
 * A user control bound to the shared TrajectoryViewerViewModel instance. Its button redisplays the
 * data, awaits the zoom-out, and only then raises OnOkClicked so the host can react.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TrajectoryViewer.ViewModel;

namespace TrajectoryViewer.View
{
    /// <summary>
    /// Interaction logic for FieldLimits.xaml
    /// </summary>
    public partial class FieldLimits : UserControl
    {
        private TrajectoryViewerViewModel _viewModel;

        public event EventHandler OnOkClicked;

        public FieldLimits()
        {
            Reset();
            InitializeComponent();

        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.DisplayData();
            await _viewModel.ZoomOut();
            OnOkClicked?.Invoke(sender, e);
        }

        public void Reset()
        {
            _viewModel = TrajectoryViewerViewModel.Instance;
            // Clearing DataContext first makes bindings re-evaluate even when the singleton
            // instance has not changed.
            DataContext = null;
            DataContext = _viewModel;
        }
    }
}
