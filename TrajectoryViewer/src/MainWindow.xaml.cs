/*
 * Connects the window's controls to the shared TrajectoryViewerViewModel singleton, which is also
 * the DataContext that the XAML bindings use. Each option handler returns early if the chosen
 * option is already active. Otherwise it writes the option to the view model and awaits ChangeData
 * to recompute the chart, and view-type changes then also zoom out. Files chosen in the open
 * dialog or dropped on the window are previewed and shown in a modal InputSettings window, then
 * finished with AfterLoadSetup. The jump type is read from application settings at startup and
 * saved when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TrajectoryViewer.View;
using TrajectoryViewer.ViewModel;
using Microsoft.Win32;
using System.Data;
using SciChart.Charting.Visuals;
using System.Windows.Threading;
using TrajectoryViewer.Model;
using SciChart.Charting.Visuals.Axes;
using TrajectoryViewer.Properties;

namespace TrajectoryViewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The window keeps this singleton for its whole life and routes every control action
        /// through it.
        /// </summary>
        TrajectoryViewerViewModel _viewModel;
        /// <summary>
        /// Snapshot of the view model's colour-map bounds, taken when the pointer enters the colour
        /// map and compared when it leaves.
        /// </summary>
        private double minColorMapValue;
        private double maxColorMapValue;

        public MainWindow()
        {
            // The DataContext is set before InitializeComponent, so the bindings that
            // InitializeComponent creates find the view model already in place.
            _viewModel = TrajectoryViewerViewModel.Instance;
            DataContext = _viewModel;

            InitializeComponent();

            // This must follow InitializeComponent, because that call is what assigns the named
            // sciChartSurface field.
            _viewModel.SciChartSurface = sciChartSurface;

            _viewModel.ErrorOccured += _viewModel_ErrorOccured;
            // The theme is registered under the key "White" and then applied by that same key, so
            // the two strings must match.
            SciChart.Charting.ThemeManager.AddTheme("White", new CustomTheme());
            SciChart.Charting.ThemeManager.SetTheme(sciChartSurface, "White");

            // This runs last because the restore calls click handlers that use _viewModel and
            // ChangeData, which need the surface and the error handler already wired.
            RestoreSettings();
        }

        /// <summary>
        /// Settings are saved before base.OnClosing raises the Closing event, so they are written
        /// even if a Closing handler cancels the close.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            SaveSettings();
            base.OnClosing(e);
        }

        /// <summary>
        /// The radio handlers are called directly with null arguments, which they never read. A
        /// stored value other than Hide or Visualize, such as Show, leaves the view model's current
        /// jump type unchanged. The handlers are async void, so the constructor does not wait for
        /// their ChangeData to finish.
        /// </summary>
        private void RestoreSettings()
        {
            // The setting holds an int, so the enum is cast for the comparison.
            if (Settings.Default.JumpType == (int)JumpType.Hide)
            {
                rbSegmentTypeHideJumps_Clicked(null, null);
            }
            else if (Settings.Default.JumpType == (int)JumpType.Visualize)
            {
                rbSegmentTypeVisualizeJumps_Clicked(null, null);
            }
        }

        private void SaveSettings()
        {
            // DataType and DeviceType are stored as 0 on every save, and only JumpType takes the
            // current option.
            Settings.Default.DataType = 0;
            Settings.Default.DeviceType = 0;
            Settings.Default.JumpType = (int)_viewModel.Options.Jumps;
            Settings.Default.Save();
        }

        #region TopBar

        /// <summary>
        /// Several files can be picked at once. PreviewFiles returns only the ones it accepts, and
        /// an empty result shows an error and stops before the settings window opens.
        /// </summary>
        private void Load_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog op = new OpenFileDialog();
            op.FileName = "Document"; // Default file name
            op.DefaultExt = ".txt"; // Default file extension
            op.Multiselect = true;
            op.Filter = "Text documents (.txt)|*.txt|All documents (*.*)|*.*"; // Filter files by extension
            bool? result = op.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true continues, so a
            // cancelled or closed dialog does nothing.
            if (result == true)
            {
                List<ConfigInfoStruct> FileList = _viewModel.PreviewFiles(op.FileNames);
                if (FileList.Count == 0)
                {
                    MessageBox.Show("No valid files", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The window opens 100 units right of and below this window's top-left corner.
                // Owner keeps it in front of this window.
                InputSettings inputSettings = new InputSettings
                {
                    Top = this.Top + 100,
                    Left = this.Left + 100,
                    Owner = this,
                };
                inputSettings.SetFileList(FileList);
                // ShowDialog blocks until InputSettings closes. AfterLoadSetup then runs however
                // that window was closed.
                inputSettings.ShowDialog();
                _viewModel.AfterLoadSetup();
                // Unchecking a box that was checked fires its Unchecked handler, which clears slot
                // 3 or 4 and starts a ChangeData.
                cbLaserControlParameter1.IsChecked = false;
                cbLaserControlParameter2.IsChecked = false;
            }
        }

        /// <summary>
        /// Besides cancelling in the view model, this turns the Load command back on.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Cancel_Click();
            _viewModel.LoadClickEnabled = true;
        }


        /// <summary>
        /// Slot 3 of DataXYZTypeChosenList belongs to laser parameter 1 and slot 4 to parameter 2.
        /// Checking a box writes the type into its slot and sets the matching option flag before
        /// recomputing.
        /// </summary>
        private async void LaserControlParameter1_Checked(object sender, RoutedEventArgs e)
        {
            _viewModel.DataXYZTypeChosenList[3] = DataXYZType.LaserControlParameter1;
            _viewModel.Options.LaserControlParameter1 = true;
            await _viewModel.ChangeData();
        }

        private async void LaserControlParameter1_Unchecked(object sender, RoutedEventArgs e)
        {
            _viewModel.DataXYZTypeChosenList[3] = DataXYZType.None;
            _viewModel.Options.LaserControlParameter1 = false;

            await _viewModel.ChangeData();
        }

        private async void LaserControlParameter2_Checked(object sender, RoutedEventArgs e)
        {
            _viewModel.DataXYZTypeChosenList[4] = DataXYZType.LaserControlParameter2;
            _viewModel.Options.LaserControlParameter2 = true;
            await _viewModel.ChangeData();
        }

        private async void LaserControlParameter2_Unchecked(object sender, RoutedEventArgs e)
        {
            _viewModel.DataXYZTypeChosenList[4] = DataXYZType.None;
            _viewModel.Options.LaserControlParameter2 = false;
            await _viewModel.ChangeData();
        }

        #endregion // TopBar


        #region RadioButtons


        /// <summary>
        /// Re-clicking the active view returns at once, so no recompute happens. ZoomOut is awaited
        /// after ChangeData so the zoom fits the data that was just built.
        /// </summary>
        private async void rbDataType_Position_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.View == ViewType.Position)
            {
                return;
            }
            _viewModel.SetViewType(ViewType.Position);
            await _viewModel.ChangeData();
            await _viewModel.ZoomOut();
        }

        private async void rbDataType_Position2D_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.View == ViewType.Position2D)
            {
                return;
            }
            _viewModel.SetViewType(ViewType.Position2D);
            // These lines clear both laser boxes when the view switches to Position2D. Each
            // Unchecked handler sets its slot to None before its first await, so both slots are
            // already cleared when ChangeData below runs.
            cbLaserControlParameter1.IsChecked = false;
            cbLaserControlParameter2.IsChecked = false;
            await _viewModel.ChangeData();
            await _viewModel.ZoomOut();
        }

        private async void rbDataType_Velocity_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.View == ViewType.Velocity)
            {
                return;
            }
            _viewModel.SetViewType(ViewType.Velocity);
            await _viewModel.ChangeData();
            await _viewModel.ZoomOut();
        }
        private async void rbDataType_Acceleration_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.View == ViewType.Acceleration)
            {
                return;
            }
            _viewModel.SetViewType(ViewType.Acceleration);
            await _viewModel.ChangeData();
            await _viewModel.ZoomOut();
        }

        private async void rbDataType_Jerk_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.View == ViewType.Jerk)
            {
                return;
            }
            _viewModel.SetViewType(ViewType.Jerk);
            await _viewModel.ChangeData();
            await _viewModel.ZoomOut();
        }

        private async void rbDataType_None_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.View == ViewType.None)
            {
                return;
            }
            _viewModel.SetViewType(ViewType.None);
            await _viewModel.ChangeData();
            await _viewModel.ZoomOut();
        }

        /// <summary>
        /// Axis changes recompute the data but, unlike view changes, keep the current zoom.
        /// </summary>
        private async void rbAxisType_X_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.Axis == AxisType.X)
            {
                return;
            }
            _viewModel.SetAxisType(AxisType.X);
            await _viewModel.ChangeData();
        }

        private async void rbAxisType_Y_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.Axis == AxisType.Y)
            {
                return;
            }
            _viewModel.SetAxisType(AxisType.Y);
            await _viewModel.ChangeData();
        }

        private async void rbAxisType_Z_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.Axis == AxisType.Z)
            {
                return;
            }
            _viewModel.SetAxisType(AxisType.Z);
            await _viewModel.ChangeData();
        }

        private async void rbAxisType_All_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.Axis == AxisType.All)
            {
                return;
            }
            _viewModel.SetAxisType(AxisType.All);
            await _viewModel.ChangeData();
        }
        private async void rbAxisType_Abs_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.Axis == AxisType.Absolute)
            {
                return;
            }
            _viewModel.SetAxisType(AxisType.Absolute);
            await _viewModel.ChangeData();
        }

        /// <summary>
        /// A device change recomputes the data and keeps the zoom, in the same way as an axis
        /// change.
        /// </summary>
        private async void rbDeviceTypeScanner_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.Device == DeviceType.Scanner)
            {
                return;
            }
            _viewModel.SetDeviceType(DeviceType.Scanner);
            await _viewModel.ChangeData();
        }

        private async void rbDeviceTypeStage_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.Device == DeviceType.Stage)
            {
                return;
            }
            _viewModel.SetDeviceType(DeviceType.Stage);
            await _viewModel.ChangeData();
        }

        private async void rbDeviceTypeCombined_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.Device == DeviceType.Combined)
            {
                return;
            }
            _viewModel.SetDeviceType(DeviceType.Combined);
            await _viewModel.ChangeData();
        }

        private async void rbSegmentTypeShowJumps_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.Jumps == JumpType.Show)
            {
                return;
            }
            _viewModel.SetSegmentType(JumpType.Show);
            await _viewModel.ChangeData();
        }

        /// <summary>
        /// RestoreSettings also calls this handler at startup when Hide was the saved jump type.
        /// </summary>
        private async void rbSegmentTypeHideJumps_Clicked(object sender, RoutedEventArgs e)
        {            
           
            if (_viewModel.Options.Jumps == JumpType.Hide)
            {
                return;
            }
            _viewModel.SetSegmentType(JumpType.Hide);
            await _viewModel.ChangeData();
        }

        private async void rbSegmentTypeVisualizeJumps_Clicked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Options.Jumps == JumpType.Visualize)
            {
                return;
            }
            _viewModel.SetSegmentType(JumpType.Visualize);
            await _viewModel.ChangeData();
        }

        #endregion // RadioButtons

        #region RenderingSetup
        /// <summary>
        /// Leaving the colour map recomputes only if a bound differs from the snapshot taken on
        /// entry. For example, entering at 0 and 10 and dragging the maximum to 12 gives 12 != 10,
        /// which causes one ChangeData. Leaving with both bounds unchanged causes none.
        /// </summary>
        private async void HeatmapColorMap_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_viewModel.MinColorMapValue != minColorMapValue || _viewModel.MaxColorMapValue != maxColorMapValue)
            {
                await _viewModel.ChangeData();
            }
        }

        private void HeatmapColorMap_MouseEnter(object sender, MouseEventArgs e)
        {
            this.minColorMapValue = _viewModel.MinColorMapValue;
            this.maxColorMapValue = _viewModel.MaxColorMapValue;
        }

        #endregion // RenderingSetup

        #region ExportSetup
        private void ExportHeaders_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ExportHeaders();
        }

        private void ExportImage_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ExportImage();
        }
        #endregion

        #region Navigation

        private async void ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            await _viewModel.ZoomOut();
        }

        #endregion // Navigation

        #region Setup

        private void TrackerOptions_Click(object sender, RoutedEventArgs e)
        {
             PopupTracker.IsOpen = !PopupTracker.IsOpen;
        }

        private void ButtonColorMap_Click(object sender, RoutedEventArgs e)
        {
            PopupColorMap.IsOpen = !PopupColorMap.IsOpen;
        }

        /// <summary>
        /// The sender must be a ListBox whose items are strings, or this cast throws.
        /// </summary>
        private void ColorMap_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // ColorMapStyleChosen ignores null, the selection of a rebuilt list.
            _viewModel.ColorMapStyleChosen((string)((ListBox)sender).SelectedItem);
        }

        private void ButtonConfigInfo_Click(object sender, RoutedEventArgs e)
        {
            PopupConfigInfo.IsOpen = !PopupConfigInfo.IsOpen;
        }
        #endregion // Setup

        #region TrackerOptions

        /// <summary>
        /// Redraws and then zooms out. ZoomOut is awaited in other handlers but not here, so this
        /// handler returns before the zoom completes.
        /// </summary>
        private void Isometric_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.DisplayData();
            _viewModel.ZoomOut();
        }

        #endregion // TrackerOptions

        #region FieldLimits

        private void FieldLimits_Click(object sender, RoutedEventArgs e)
        {
            PopupFieldLimits.IsOpen = !PopupFieldLimits.IsOpen;
        }

        /// <summary>
        /// The field-limits dialog is reset on every opening, before the user can edit it.
        /// </summary>
        private void PopupFieldLimits_Opened(object sender, EventArgs e)
        {
            DialogFieldLimits.Reset();
        }

        /// <summary>
        /// The dialog's OK event closes the popup that hosts it.
        /// </summary>
        private void DialogFieldLimits_OnOkClicked(object sender, EventArgs e)
        {
            PopupFieldLimits.IsOpen = false;
        }

        #endregion

        #region Help

        /// <summary>
        /// The About window reuses the splash-screen window with a normal border. Because it is
        /// modal and owned by this window, the main window is blocked until it closes.
        /// </summary>
        private void About_Click(object sender, RoutedEventArgs e)
        {
            SplashScreenWindow splashScreen = new SplashScreenWindow
            {
                WindowStyle = WindowStyle.SingleBorderWindow,
                Owner = this
            };

            splashScreen.ShowDialog();
        }

        /// <summary>
        /// Level.Error gives an "Error" caption and icon. Every other level is shown with the
        /// warning caption and icon.
        /// </summary>
        private void _viewModel_ErrorOccured(object sender, ErrorOccuredEventArgs e)
        {
            MessageBox.Show(e.Message,
               e.Level == Model.Level.Error ? "Error" : "Warning",
               MessageBoxButton.OK,
               e.Level == Model.Level.Error ? MessageBoxImage.Error : MessageBoxImage.Warning);
        }

        #endregion // Help

        #region DragNDrop

        /// <summary>
        /// Drops that carry no file paths are ignored. Unlike Load_Click, a drop with no valid
        /// files returns silently, with no message.
        /// </summary>
        private void OnFileDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] filepaths = (string[])e.Data.GetData(DataFormats.FileDrop);
                List<ConfigInfoStruct> FileList = _viewModel.PreviewFiles(filepaths);
                if (FileList.Count > 0)
                {
                    InputSettings inputSettings = new InputSettings
                    {
                        Top = this.Top + 100,
                        Left = this.Left + 100,
                        Owner = this,
                    };
                    inputSettings.SetFileList(FileList);
                    inputSettings.ShowDialog();
                    _viewModel.AfterLoadSetup();
                    cbLaserControlParameter1.IsChecked = false;
                    cbLaserControlParameter2.IsChecked = false;
                }
            }
        }

        #endregion // DragNDrop

        #region Guide Position Events

        /// <summary>
        /// UpdateGuides runs only while this spinner has keyboard focus and no guide is being
        /// dragged. Values that change while the spinner lacks focus or during a drag therefore do
        /// not call it.
        /// </summary>
        private void GuidePosition_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Xceed.Wpf.Toolkit.DoubleUpDown doubleUpDown = (Xceed.Wpf.Toolkit.DoubleUpDown)sender;

            if (doubleUpDown.IsKeyboardFocusWithin && _viewModel.DraggingGuides == false)
            {
                _viewModel.UpdateGuides();
            }
        }

        #endregion // Guide Position Events

        #region Cancel Refresh

        /// <summary>
        /// This handler only sets the view model's CancelRefresh flag and does nothing else here.
        /// </summary>
        private void CancelRefresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.CancelRefresh = true;
        }

        #endregion

    }
}
