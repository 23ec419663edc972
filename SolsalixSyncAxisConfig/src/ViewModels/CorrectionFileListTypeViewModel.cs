/*
 * Wraps a CorrectionFileListType model in an observable collection holding one child view model
 * per path entry, which is what the view edits. Adding or removing an entry changes the collection
 * first, and UpdateModel then rewrites the model's array from it. Each child is given this list as
 * its owner and a hierarchy level one deeper. Validation, validity checks and error text all walk
 * the children in list order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// The correction files of a scan device. The list never becomes empty: the last entry cannot
    /// be removed.
    /// </summary>
    public class CorrectionFileListTypeViewModel : ObservableEntity, IRemoveable
    {
        private CorrectionFileListType model;
        private ObservableCollection<CorrectionFilePathTypeViewModel> correctionFilePaths = new ObservableCollection<CorrectionFilePathTypeViewModel>();
        private RelayCommand addCorrectionFilePathCommand;

        public CorrectionFileListTypeViewModel(CorrectionFileListType model, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            // A null model is replaced by an empty one, so Model is never null. A null path array
            // is treated as empty on the next line.
            this.model = model ?? new CorrectionFileListType();
            foreach (CorrectionFilePathType path in this.model.CorrectionFilePath ?? new CorrectionFilePathType[0])
            {
                Add(path);
            }
            // A list starts with at least one entry, a blank one when the model has none.
            if (Count == 0)
            {
                // This also calls UpdateModel, so the blank entry is written into the model's
                // array during construction.
                AddCorrectionFilePath(null);
            }
        }

        public CorrectionFileListType Model
        {
            get { return model; }
        }

        public int Count
        {
            get { return correctionFilePaths.Count; }
        }

        public IEnumerable<CorrectionFilePathTypeViewModel> CorrectionFilePaths
        {
            get { return correctionFilePaths; }
        }

        public ICommand AddCorrectionFilePathCommand
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards. Its parameter is ignored.
                if (addCorrectionFilePathCommand == null)
                    addCorrectionFilePathCommand = new RelayCommand(AddCorrectionFilePath);
                return addCorrectionFilePathCommand;
            }
        }

        private void AddCorrectionFilePath(object parameter)
        {
            // The new entry is appended at the end. UpdateModel then writes it into the array and
            // raises Count.
            Add(new CorrectionFilePathType());
            UpdateModel();
        }

        private void Add(CorrectionFilePathType path)
        {
            // Every entry receives the same "CorrectionFilePath" name. In error text, entries are
            // told apart only by their position.
            var item = new CorrectionFilePathTypeViewModel(this, path, CreateObjectPath("CorrectionFilePath"), hierarchyLevel + 1);
            // A changed path or factor is reported as a change of the list.
            item.PropertyChanged += (x, e) => OnNotifyPropertyChanged(() => CorrectionFilePaths);
            correctionFilePaths.Add(item);
        }

        public bool CanRemove(object item)
        {
            // A non-child object, or an object of another type, gives false because the cast
            // yields null, which is not in the collection. With two entries one can be removed;
            // after that, nothing can.
            return correctionFilePaths.Count > 1 && correctionFilePaths.Contains(item as CorrectionFilePathTypeViewModel);
        }

        public void Remove(object item)
        {
            var path = item as CorrectionFilePathTypeViewModel;
            // CanRemove rejects null, so path is non-null on the lines below.
            if (CanRemove(path))
            {
                correctionFilePaths.Remove(path);
                path.Cleanup();
                UpdateModel();
            }
        }

        /// <summary>
        /// Writes the entries into the model in list order and reports the list as changed.
        /// </summary>
        public override void UpdateModel()
        {
            base.UpdateModel();
            model.CorrectionFilePath = correctionFilePaths.Select(x => x.Model).ToArray();
            OnNotifyPropertyChanged(() => Count);
            OnNotifyPropertyChanged(() => CorrectionFilePaths);
        }

        public override void Validate()
        {
            base.Validate();
            foreach (var path in correctionFilePaths)
                path.Validate();
        }

        public override bool IsValid()
        {
            return base.IsValid() && correctionFilePaths.All(x => x.IsValid());
        }

        public override string GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());
            // Labels are 1-based, so the second entry is reported as "CorrectionFilePath 2".
            for (int i = 0; i < correctionFilePaths.Count; i++)
                sb.Append(MakeErrorString("CorrectionFilePath " + (i + 1), correctionFilePaths[i].GetError()));
            return sb.ToString();
        }
    }
}
