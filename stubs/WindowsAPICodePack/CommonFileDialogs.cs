// Stand-in for the file and folder dialogs of WindowsAPICodePack (Microsoft.WindowsAPICodePack.Dialogs),
// which is not served here. They hand on to WPF's Microsoft.Win32 OpenFileDialog, OpenFolderDialog
// and SaveFileDialog and keep the callers' conventions: SelectedFileTypeIndex counts from 1 and a
// filter's Extensions come without their leading dot.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult { None, Ok, Cancel }

    public class CommonFileDialogFilter
    {
        /// <summary>extensionList: extensions separated by ',' or ';', e.g. ".png" or "*.jpg;*.jpeg".</summary>
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            Extensions = extensionList.Split(',', ';').Select(e => e.Trim().TrimStart('*').TrimStart('.')).Where(e => e.Length > 0).ToList();
        }

        public string DisplayName { get; }
        public List<string> Extensions { get; }

        internal string ToFilter()
        {
            string patterns = string.Join(";", Extensions.Select(e => "*." + e));
            return DisplayName + " (" + patterns + ")|" + patterns;
        }
    }

    public abstract class CommonFileDialog
    {
        /// <summary>
        /// Starts empty here and is read without any check, unlike WindowsAPICodePack, which throws
        /// InvalidOperationException when FileName is read before a dialog has been closed with a
        /// choice.
        /// </summary>
        public string FileName { get; protected set; } = "";

        public CommonFileDialogResult ShowDialog()
        {
            bool? result = Show();
            return result == true ? CommonFileDialogResult.Ok : result == false ? CommonFileDialogResult.Cancel : CommonFileDialogResult.None;
        }

        protected abstract bool? Show();
    }

    public class CommonOpenFileDialog : CommonFileDialog
    {
        public bool IsFolderPicker { get; set; }
        public bool Multiselect { get; set; }

        protected override bool? Show()
        {
            if (IsFolderPicker)
            {
                Microsoft.Win32.OpenFolderDialog folderDialog = new Microsoft.Win32.OpenFolderDialog { Multiselect = Multiselect };
                bool? folderResult = folderDialog.ShowDialog();
                FileName = folderDialog.FolderName;
                return folderResult;
            }
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog { Multiselect = Multiselect };
            bool? fileResult = fileDialog.ShowDialog();
            FileName = fileDialog.FileName;
            return fileResult;
        }
    }

    public class CommonSaveFileDialog : CommonFileDialog
    {
        public List<CommonFileDialogFilter> Filters { get; } = new List<CommonFileDialogFilter>();
        /// <summary>The chosen filter, counted from 1.</summary>
        public int SelectedFileTypeIndex { get; private set; } = 1;

        protected override bool? Show()
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = string.Join("|", Filters.Select(f => f.ToFilter())),
                AddExtension = false,
            };
            bool? result = dialog.ShowDialog();
            FileName = dialog.FileName;
            SelectedFileTypeIndex = dialog.FilterIndex;
            return result;
        }
    }
}
