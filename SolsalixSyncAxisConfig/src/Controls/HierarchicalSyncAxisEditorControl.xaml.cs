/*
 * Splits the control between an editor column and an XML preview column. When the view model's
 * IsXmlVisible turns false, the preview column collapses to 0*; when it turns true again, the
 * earlier star widths come back. A DataContext change moves the PropertyChanged handler from the
 * old view model to the new one. Each CommandManager.RequerySuggested makes the preview re-read
 * its bound text. Column widths are read from Settings.Default on construction and written back to
 * it, while the preview is visible, whenever the application is deactivated.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solsalix.SyncAxisConfig.ViewModels;
using Solsalix.SyncAxisConfig.Properties;

namespace Solsalix.SyncAxisConfig.Controls
{
    public partial class HierarchicalSyncAxisEditorControl
    {
        /// <summary>
        /// These hold the widths to restore when the pane is shown again: editor 5* to XML 1* until
        /// settings or a user drag replace them.
        /// </summary>
        private GridLength xmlGridLength = new GridLength(1, GridUnitType.Star);
        private GridLength editorGridLength = new GridLength(5, GridUnitType.Star);

        /// <summary>
        /// Kept here because CommandManager holds its handlers only weakly.
        /// </summary>
        private readonly EventHandler xmlRefresh;

        public HierarchicalSyncAxisEditorControl()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;

            Application.Current.Deactivated += Current_Deactivated;

            // WPF raises RequerySuggested after each key press and click, so the preview is read
            // again after every edit, also those no section passes on.
            xmlRefresh = (sender, e) => RefreshXml();
            CommandManager.RequerySuggested += xmlRefresh;

            var editorWith = Settings.Default.EditorGridLength;
            var xmlWith = Settings.Default.XmlGridLength;

            if (editorWith > 0.0d && xmlWith > 0.0d)
            {
                // Applied to the columns as well, so the first DataContext with the pane hidden
                // keeps them.
                editorGridLength = EditorGridColumn.Width = new GridLength(editorWith, GridUnitType.Star);
                xmlGridLength = XmlGridColumn.Width = new GridLength(xmlWith, GridUnitType.Star);
            }
        }

        void Current_Deactivated(object sender, EventArgs e)
        {
            // Losing application focus is the only point at which widths are copied into the
            // settings.
            PersistColumnWidths();
        }

        private void RefreshXml()
        {
            var viewModel = DataContext as ConfigurationViewModel;
            // UpdateTarget pulls the current source value into the TextBox, and is skipped while
            // the pane is hidden.
            if (viewModel != null && viewModel.IsXmlVisible)
                XmlViewControl.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
        }

        private void PersistColumnWidths()
        {
            var viewModel = DataContext as ConfigurationViewModel;
            // Skipped while hidden: the XML column would then be 0*, and a stored 0 would fail the
            // check in the constructor at the next start.
            if (viewModel != null && viewModel.IsXmlVisible)
            {
                Settings.Default.EditorGridLength = EditorGridColumn.Width.Value;
                Settings.Default.XmlGridLength = XmlGridColumn.Width.Value;
            }
        }


        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Releasing first means the control never listens to two view models at once.
            ReleaseDataContext(e.OldValue as ConfigurationViewModel);
            InitDataContext(e.NewValue as ConfigurationViewModel);
        }

        private void InitDataContext(ConfigurationViewModel dc)
        {
            if (dc != null)
            {
                dc.PropertyChanged += OnDataContextPropertyChanged;
                // Applies the new view model's current IsXmlVisible at once, not only on its next
                // change.
                UpdateGridColumnWidths();
            }
        }

        private void ReleaseDataContext(ConfigurationViewModel dc)
        {
            if (dc != null)
            {
                dc.PropertyChanged -= OnDataContextPropertyChanged;
            }
        }

        private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsXmlVisible")
            {
                UpdateGridColumnWidths();
            }
        }

        private void UpdateGridColumnWidths()
        {
            var viewModel = DataContext as ConfigurationViewModel;
            if (viewModel != null && !viewModel.IsXmlVisible)
            {
                // The current, possibly user-dragged widths are kept so that showing the pane
                // again restores them; a pane already hidden (0*) has none to keep.
                if (XmlGridColumn.Width.Value > 0)
                {
                    xmlGridLength = XmlGridColumn.Width;
                    editorGridLength = EditorGridColumn.Width;
                }

                // The editor then fills the row, since a 0* column gets no share: 5/(5+0).
                EditorGridColumn.Width = new GridLength(5, GridUnitType.Star);
                XmlGridColumn.Width = new GridLength(0, GridUnitType.Star);
            }
            else
            {
                // Puts back the widths saved above, or the loaded or default ones if none were
                // saved yet.
                EditorGridColumn.Width = editorGridLength;
                XmlGridColumn.Width = xmlGridLength;
            }
        }

    }
}
