/*
 * Code-behind for an editor of velocity/factor data points. The list binds to an
 * ObservableCollectionEx of point view models and the chart to a ChartViewModel; both are passed
 * in and later read back from DataContext. Points come in by file import, a dropped file or a
 * clipboard paste, and go out by copy or export as tab-separated lines, one point per line. Every
 * load replaces the whole list and appends an empty placeholder point at the end, which copy skips
 * and which remove and drag ignore. Rows are reordered by holding the left button on a row image
 * for half a second and dropping it on another row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;

using System.Threading;
using System.Threading.Tasks;

using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.ViewModels;
using Solsalix.SyncAxisConfig.Mvvm;

 
namespace Solsalix.SyncAxisConfig.Views
{
    public partial class EditVelocityFactorsControl
    {
        /// <summary>
        /// The list and chart are kept only as DataContext; DataPoints and ChartViewModel cast them
        /// back and yield null if some other object was set.
        /// </summary>
        public EditVelocityFactorsControl(ObservableCollectionEx<VelocityFactorTypeDataPointViewModel> list, ChartViewModel chart)
        {
            InitializeComponent();

            this.Root.DataContext = list;
            this.ChartControl.DataContext = chart;
        }

        private ObservableCollectionEx<VelocityFactorTypeDataPointViewModel> DataPoints
        {
            get
            {
                return this.Root.DataContext as ObservableCollectionEx<VelocityFactorTypeDataPointViewModel>;
            }
        }

        private ChartViewModel ChartViewModel
        {
            get
            {
                return this.ChartControl.DataContext as ChartViewModel;
            }
        }

        public void Import()
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                // Set filter for file extension and default file extension 
                ofd.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                ofd.DefaultExt = ".txt";
                ofd.FilterIndex = 1;
                ofd.RestoreDirectory = true;

                // Display OpenFileDialog by calling ShowDialog method 
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // get the Filename that was selected
                    string Filename = ofd.FileName;
                    if (Filename != "")
                    {
                        HandleFileOpen(Filename);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the given text plus a trailing newline to the chosen file; a failure in the
        /// dialog or the write shows a message box instead of being thrown.
        /// </summary>
        public void Export(string serialized)
        {
            try
            {
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    // Set filter for file extension
                    sfd.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                    sfd.FilterIndex = 1;
                    sfd.RestoreDirectory = true;

                    // Display SaveFileDialog by calling ShowDialog method
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        // get the Filename that was selected
                        string Filename = sfd.FileName;
                        if (Filename != "")
                        {
                            using (StreamWriter Stream = new StreamWriter(Filename))
                            {
                                Stream.WriteLine(serialized);
                                Stream.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("There was an error saving the file");
            }
        }

        /// <summary>
        /// Builds one "velocity&lt;TAB&gt;factor" line per specified point, in invariant culture
        /// and joined by '\n', e.g. velocity 10 and factor 0.5 give "10\t0.5".
        /// </summary>
        public string Copy()
        {
            return string.Join("\n", DataPoints
                .Where(x => x.IsSpecified)
                .Select(x =>
                    string.Join("\t", x.Velocity.Value.ToString(CultureInfo.InvariantCulture),
                    x.Factor.Value.ToString(CultureInfo.InvariantCulture))));
        }

        public void Paste(string serialized)
        {
            try
            {
                // The text is passed by reference, so the split below works on whatever Sanitize
                // leaves in it.
                EditDataPairDialogUtilites.Sanitize(ref serialized);

                // Each line needs at least two tab-separated invariant-culture numbers; a blank
                // line, a missing field or a bad number throws, and because Clear only runs after
                // parsing, the old list then stays untouched.
                var result = serialized
                    .Split('\n')
                        .Select(x => x.Split('\t'))
                            .Select(p => new VelocityFactorTypeDataPointViewModel(new CharacteristicCurveVelocityFactorTypeDataPoint(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture))))
                                .ToList();

                // The null-backed point is the placeholder row kept at the end of the list, as in
                // HandleFileOpen.
                result.Add(new VelocityFactorTypeDataPointViewModel(null));

                this.DataPoints.Clear();
                this.DataPoints.AddRange(result);
            }
            catch (Exception)
            {
                MessageBox.Show("The values you want to paste are not in the correct format. Expected: 'Length,Velocity;Length,Velocity....'");
            }
        }

        /// <summary>
        /// Reads a text file line by line into points and then swaps the list contents; all parsing
        /// finishes before Clear, so a bad line or unreadable file leaves the current points in
        /// place and shows a message.
        /// </summary>
        public void HandleFileOpen(string path)
        {
            try
            {
                using (StreamReader sr = File.OpenText(path))
                {
                    List<CharacteristicCurveVelocityFactorTypeDataPoint> points = new List<CharacteristicCurveVelocityFactorTypeDataPoint>();

                    string s;
                    while ((s = sr.ReadLine()) != null)
                    {
                        // Space, tab, colon and semicolon all split fields, so "10;0.5" and "10
                        // 0.5" both read as velocity 10, factor 0.5. Two separators in a row count
                        // as one.
                        string[] p = s.Split(new char[] { ' ', '\t', ':', ';' }, StringSplitOptions.RemoveEmptyEntries);
                        // A line with fewer than two fields, including a blank line, throws and
                        // aborts the whole import; fields past the second are ignored.
                        points.Add(new CharacteristicCurveVelocityFactorTypeDataPoint(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture)));
                    }

                    DataPoints.Clear();

                    foreach (CharacteristicCurveVelocityFactorTypeDataPoint p in points)
                    {
                        DataPoints.Add(new VelocityFactorTypeDataPointViewModel(p));
                    }

                    DataPoints.Add(new VelocityFactorTypeDataPointViewModel(null));
                }
            }
            catch (Exception)
            {
                MessageBox.Show("The values you want to paste are not in the correct format. Expected: 'Velocity,Factor;Velocity,Factor; ...'");
            }
        }

        /// <summary>
        /// Removes the first entry that IsEqual reports as matching the clicked row, which need not
        /// be the same instance; the placeholder row is never removed.
        /// </summary>
        private void OnRemove(object sender, RoutedEventArgs e)
        {
            VelocityFactorTypeDataPointViewModel target = (sender as Button).DataContext as VelocityFactorTypeDataPointViewModel;
            if (target.IsSpecified == false)
                return;

            for (int i = 0; i < DataPoints.Count; i++)
            {
                if (DataPoints[i].IsEqual(target))
                {
                    DataPoints.RemoveAt(i);
                    return;
                }
            }
        }
        /// <summary>
        /// Only the first of several dropped files is loaded.
        /// </summary>
        private void OnFileDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop);

                HandleFileOpen(paths[0]);
            }
        }

        private void OnImport(object sender, RoutedEventArgs e)
        {
            this.Import();
        }

        /// <summary>
        /// The export text goes through the clipboard, so exporting also replaces what the
        /// clipboard held.
        /// </summary>
        private void OnExport(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(this.Copy(), TextDataFormat.Text);
            this.Export(Clipboard.GetText(TextDataFormat.Text));
        }
        private void OnCopy(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(this.Copy(), TextDataFormat.Text);
        }

        private void OnPaste(object sender, RoutedEventArgs e)
        {
            this.Paste(Clipboard.GetText(TextDataFormat.Text));
        }

        /// <summary>
        /// The 500 ms wait runs on a worker thread; the check and DoDragDrop then run back on the
        /// UI dispatcher, where LeftButton is read again to see whether the button is still held.
        /// </summary>
        private void Image_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Task.Factory.StartNew(()=>
                {
                    Thread.Sleep(500);

                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            VelocityFactorTypeDataPointViewModel item = (sender as Image).DataContext as VelocityFactorTypeDataPointViewModel;
                            if (item != null && item.IsSpecified == true)
                            {
                                DataObject data = new DataObject();
                                data.SetData("Source", item);
                                DragDrop.DoDragDrop(sender as DependencyObject, data, DragDropEffects.Move);
                                e.Handled = true;
                            }
                        }
                    }));
                }, CancellationToken.None);
            }
        }

        /// <summary>
        /// Moves the dragged point to the position of the row it is dropped on; dropping a row onto
        /// itself does nothing.
        /// </summary>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            VelocityFactorTypeDataPointViewModel source = e.Data.GetData("Source") as VelocityFactorTypeDataPointViewModel;
            if (source != null)
            {
                VelocityFactorTypeDataPointViewModel target = (sender as FrameworkElement).DataContext as VelocityFactorTypeDataPointViewModel;
                if (source != null && target != null && ReferenceEquals(target, source) == false)
                {
                    var originalList = this.Root.DataContext as ObservableCollectionAddRange<VelocityFactorTypeDataPointViewModel>;

                    var sourceIndex = originalList.IndexOf(source);
                    var targetIndex = originalList.IndexOf(target);

                    // Dropping on the placeholder aims one slot earlier so it stays last, e.g. in
                    // [A,B,C,placeholder] dragging A onto the placeholder gives targetIndex 2, and
                    // after removing A, inserting at 2 yields [B,C,A,placeholder].
                    if (target.IsSpecified == false)
                        targetIndex -= 1;

                    originalList.RemoveAt(sourceIndex);
                    originalList.Insert(targetIndex, source);
                }
            }
        }

        /// <summary>
        /// Hovering over the grid moves keyboard focus to the data-point list.
        /// </summary>
        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            this.ctrlDataPoints.Focus();
        }
    }

}
