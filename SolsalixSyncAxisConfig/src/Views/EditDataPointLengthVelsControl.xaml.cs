/*
 * Edits a list of length/velocity pairs shown beside a chart. The list is kept as Root's
 * DataContext and read back through DataPoints. Rows come in from the clipboard, a chosen text
 * file or a dropped file, and each path parses every pair before it clears and refills the
 * collection, then ends it with a row built from null. Copy and export write only specified rows
 * as tab-separated lines. Rows are removed by a button, and a row is moved by holding the mouse on
 * its image and dragging it onto another row.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using Solsalix.SyncAxisConfig.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solsalix.SyncAxisConfig.Views
{
    /// <summary>
    /// Interaction logic for EditDataPointLengthVelsControl.xaml
    /// </summary>
    public partial class EditDataPointLengthVelsControl : UserControl
    {
        /// <summary>
        /// The list and chart are stored only as DataContexts, and DataPoints and ChartViewModel
        /// recover them by cast, so replacing either context changes what every handler works on.
        /// </summary>
        public EditDataPointLengthVelsControl(ObservableCollectionEx<DataPointLengthVelTypeViewModel> list, ChartViewModel chart)
        {
            InitializeComponent();
            Root.DataContext = list;
            ChartControl.DataContext = chart;
        }

        private ObservableCollectionEx<DataPointLengthVelTypeViewModel> DataPoints
        {
            get
            {
                return this.Root.DataContext as ObservableCollectionEx<DataPointLengthVelTypeViewModel>;
            }
        }

        public ChartViewModel ChartViewModel
        {
            get
            {
                return this.ChartControl.DataContext as ChartViewModel;
            }
        }

        /// <summary>
        /// Passes the chosen path to HandleFileOpen, and cancelling leaves the list unchanged.
        /// </summary>
        public void Import()
        {
            using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
            {
                dialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                dialog.DefaultExt = ".txt";
                dialog.FilterIndex = 1;
                dialog.RestoreDirectory = true;


                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string path = dialog.FileName;
                    if (path != "")
                    {
                        HandleFileOpen(path);
                    }
                }
            }
        }
        /// <summary>
        /// Writes the text plus a line break to the picked file, and any exception from the dialog
        /// or the write ends in a message box rather than propagating.
        /// </summary>
        public void Export(string serialized)
        {
            try
            {
                using (System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog())
                {

                    dialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                    dialog.FilterIndex = 1;
                    dialog.RestoreDirectory = true;

                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string path = dialog.FileName;
                        if (path != "")
                        {
                            using (StreamWriter stream = new StreamWriter(path))
                            {
                                stream.WriteLine(serialized);
                                stream.Close();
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
        /// Emits one line per specified row as length, tab, velocity in invariant culture, so rows
        /// (1.5, 20) and (3, 40) give "1.5\t20\n3\t40", the layout Paste splits on.
        /// </summary>
        public string Copy()
        {
            return string.Join("\n", this.DataPoints.Where(x => x.IsSpecified).Select(x => string.Join("\t", x.Length.Value.ToString(CultureInfo.InvariantCulture), x.Velocity.Value.ToString(CultureInfo.InvariantCulture))));
        }
        /// <summary>
        /// After Sanitize rewrites the text, every line is parsed inside ToList before Clear runs,
        /// so a malformed line throws into the catch and the current rows stay. Each line needs at
        /// least two tab-separated numbers, and any extra fields are ignored.
        /// </summary>
        public void Paste(string serialized)
        {
            try
            {
                EditDataPairDialogUtilites.Sanitize(ref serialized);
                var list = serialized.Split('\n').Select(x => x.Split('\t')).Select(p => new DataPointLengthVelTypeViewModel(new DataPointLengthVelType(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture)))).ToList();
                list.Add(new DataPointLengthVelTypeViewModel(null));
                this.DataPoints.Clear();
                this.DataPoints.AddRange(list);
            }
            catch (Exception)
            {
                MessageBox.Show("The values you want to paste are not in the correct format. Expected: 'Length,Velocity;Length,Velocity....'");
            }
        }
        /// <summary>
        /// Each line is split on spaces, tabs, colons and semicolons with empty entries dropped, so
        /// "2.5;100" and "2.5   100" both give length 2.5 and velocity 100. A line with fewer than
        /// two tokens, a blank line included, or with a non-number fails the whole load before
        /// Clear, and the list stays as it was.
        /// </summary>
        public void HandleFileOpen(string path)
        {
            try
            {
                using (StreamReader sr = File.OpenText(path))
                {
                    List<DataPointLengthVelType> points = new List<DataPointLengthVelType>();
                    string s = "";
                    while ((s = sr.ReadLine()) != null)
                    {
                        string[] p = s.Split(new char[] { ' ', '\t', ':', ';' }, StringSplitOptions.RemoveEmptyEntries);
                        points.Add(new DataPointLengthVelType(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture)));
                    }
                    this.DataPoints.Clear();
                    foreach (var point in points)
                    {
                        DataPoints.Add(new DataPointLengthVelTypeViewModel(point));
                    }
                    DataPoints.Add(new DataPointLengthVelTypeViewModel(null));
                }
            }
            catch (Exception)
            {
                MessageBox.Show("The values you want to paste are not in the correct format. Expected: 'Length,Velocity;Length,Velocity; ...'");
            }
        }
        /// <summary>
        /// Rows that are not specified are ignored. Otherwise only the first entry that IsEqual
        /// matches is removed, and the loop stops there.
        /// </summary>
        private void OnRemove(object sender, RoutedEventArgs e)
        {
            var context = ((System.Windows.Controls.Button)sender).DataContext as DataPointLengthVelTypeViewModel;
            if (!context.IsSpecified)
            {
                return;
            }
            for (int i = 0; i < this.DataPoints.Count; i++)
            {
                if (this.DataPoints[i].IsEqual(context))
                {
                    this.DataPoints.RemoveAt(i);
                    return;
                }
            }
            return;
        }
        /// <summary>
        /// Only the first of several dropped files is loaded.
        /// </summary>
        private void OnFileDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var paths = (string[])e.Data.GetData(DataFormats.FileDrop);
                HandleFileOpen(paths[0]);
            }
        }

        private void OnImport(object sender, RoutedEventArgs e)
        {
            this.Import();
        }

        /// <summary>
        /// Export goes through the clipboard, so it also replaces the clipboard text with the
        /// copied rows.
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
        /// The handler waits 500 ms on a background task, then re-checks on the UI thread whether
        /// the left button is still down, because WPF reads the button's current state there. Only
        /// a held press on a specified row starts a move drag, carrying the row's view model under
        /// the key "Source", so quick clicks never start a drag.
        /// </summary>
        private void Image_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    System.Threading.Thread.Sleep(500);
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            var source = (sender as Image).DataContext as DataPointLengthVelTypeViewModel;
                            if (source != null && source.IsSpecified)
                            {
                                var data = new DataObject();
                                data.SetData("Source", source);
                                DragDrop.DoDragDrop(sender as DependencyObject, data, DragDropEffects.Move);

                                e.Handled = true;
                            }
                        }
                    }));
                }, System.Threading.CancellationToken.None);
            }
        }

        /// <summary>
        /// The dragged row is removed and then inserted at the target's index. With rows [A, B, C,
        /// P], where P is an unspecified row at the end, dropping A on C gives old 0, new 2 and [B,
        /// C, A, P]. Dropping A on P lowers new from 3 to 2, so A lands before P rather than after
        /// it.
        /// </summary>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            var data = e.Data.GetData("Source") as DataPointLengthVelTypeViewModel;
            if (data != null)
            {
                var target = (sender as FrameworkElement).DataContext as DataPointLengthVelTypeViewModel;
                if (data != null && target != null && target != data)
                {
                    var originalList = this.Root.DataContext as ObservableCollectionAddRange<DataPointLengthVelTypeViewModel>;
                    var oldIndex = originalList.IndexOf(data);
                    var newIndex = originalList.IndexOf(target);
                    if (!target.IsSpecified)
                    {
                        newIndex = newIndex - 1;
                    }
                    originalList.RemoveAt(oldIndex);
                    originalList.Insert(newIndex, data);
                }
            }
        }

        /// <summary>
        /// Moves keyboard focus to the data point list whenever the pointer enters the grid.
        /// </summary>
        private void grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.ctrlDataPoints.Focus();
        }
    }
}
