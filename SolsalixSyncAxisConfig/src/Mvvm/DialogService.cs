using System.Collections.Generic;
using System.IO;
using System.Windows;
using Solsalix.SyncAxisConfig.ViewModels;
using Solsalix.SyncAxisConfig.Views;

namespace Solsalix.SyncAxisConfig.Mvvm
{
    /// <summary>
    /// The dialogs the view models open: file and folder choosers (WinForms) and the data point
    /// editors, each an OkCancelDialog hosting its Edit*Control. Choosers return null when
    /// cancelled.
    /// </summary>
    public static class DialogService
    {
        /// <summary>
        /// Each kind of file is looked for where the last one of its kind was chosen.
        /// </summary>
        public enum DirectoryList
        {
            GeneralFileDir,
            LogDir
        }

        private static readonly Dictionary<DirectoryList, string> directories = new Dictionary<DirectoryList, string>();

        /// <summary>
        /// Opens the chosen configuration file for reading; the caller disposes the stream.
        /// </summary>
        public static Stream SelectXmlOpenFile(out string filename)
        {
            filename = SelectFileName(DirectoryList.GeneralFileDir, false, "xml files (*.xml)|*.xml|All files (*.*)|*.*");
            return filename == null ? null : File.OpenRead(filename);
        }

        /// <summary>
        /// With emptyFilenameAllowed the file need not exist yet (e.g. a log file still to be
        /// written).
        /// </summary>
        public static string SelectFileName(DirectoryList directory, bool emptyFilenameAllowed = false, string filter = null)
        {
            using (var dialog = new System.Windows.Forms.OpenFileDialog())
            {
                dialog.Filter = filter ?? "All files (*.*)|*.*";
                dialog.CheckFileExists = !emptyFilenameAllowed;
                string initialDirectory;
                if (directories.TryGetValue(directory, out initialDirectory))
                    dialog.InitialDirectory = initialDirectory;

                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return null;
                directories[directory] = Path.GetDirectoryName(dialog.FileName);
                return dialog.FileName;
            }
        }

        public static string SelectDirectory(string initialDirectory = null)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (initialDirectory != null)
                    dialog.SelectedPath = initialDirectory;
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        public static bool? ShowEditVelocityFactorsDialog(ObservableCollectionEx<VelocityFactorTypeDataPointViewModel> dataPoints, ChartViewModel chart, string title)
        {
            return CreateDialog(new EditVelocityFactorsControl(dataPoints, chart), title).ShowDialog();
        }

        public static bool? ShowEditRadiusFactorsDialog(ObservableCollectionEx<RadiusFactorTypeDataPointViewModel> dataPoints, ChartViewModel chart, string title)
        {
            return CreateDialog(new EditRadioFactorsControl(dataPoints, chart), title).ShowDialog();
        }

        /// <summary>
        /// The dialog is returned unshown; its OK button is refused while the chart is not valid.
        /// </summary>
        public static Window FetchEditDataPointLengthVelsDialog(ObservableCollectionEx<DataPointLengthVelTypeViewModel> dataPoints, ChartViewModel chart, string title)
        {
            var dialog = CreateDialog(new EditDataPointLengthVelsControl(dataPoints, chart), title);
            dialog.SetChart(chart);
            return dialog;
        }

        private static OkCancelDialog CreateDialog(UIElement content, string title)
        {
            var dialog = new OkCancelDialog();
            dialog.Title = title;
            dialog.ContentElement.Child = content;
            dialog.Owner = Application.Current.MainWindow;
            return dialog;
        }
    }
}
