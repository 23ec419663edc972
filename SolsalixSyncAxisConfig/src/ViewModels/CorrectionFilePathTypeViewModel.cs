/*
 * Wraps a CorrectionFilePathType entity for binding. It exposes the entity's path text and
 * calibration factor, a file-picker command that writes the chosen path back, and a remove
 * command. Property changes raised by the entity are forwarded under the same property name, so
 * views bound here also see edits made directly on the model. Removal goes through the IRemoveable
 * owner passed in at construction, which both decides whether removal is allowed and carries it
 * out; Cleanup drops that owner.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Windows.Input;

using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class CorrectionFilePathTypeViewModel : ObservableEntity
    {
        private IRemoveable removable;
        private CorrectionFilePathType model;

        public CorrectionFilePathTypeViewModel(IRemoveable removable, CorrectionFilePathType model, string objectPath, int hierarchyLevel) : base(objectPath, hierarchyLevel)
        {
            // A null entity is replaced by a fresh one, so every getter here can dereference the
            // model without a null check.
            this.model = model ?? new CorrectionFilePathType();
            this.CalibrationFactor = this.model.CalibrationFactor;
            this.removable = removable;
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
        }

        public void Cleanup()
        {
            this.removable = null;
        }

        public double CalibrationFactor
        {
            get { return this.Model.CalibrationFactor; }
            set { this.Model.CalibrationFactor = value; }
        }

        public string Value
        {
            get { return this.Model.Value; }
            set
            {
                // Notification is raised only on an actual change, so writing the same path again
                // stays silent.
                if (this.Model.Value != value)
                {
                    this.Model.Value = value;
                    OnNotifyPropertyChanged(() => Value);
                }
            }
        }

        public string CorrectionFilePath
        {
            get { return Value; }
        }

        public override string ToString()
        {
            return Value;
        }

        public CorrectionFilePathType Model
        {
            get { return this.model; }
        }

        private RelayCommand selectFilePathCommand;

        public ICommand SelectFilePathCommand
        {
            // The command is built on first access and cached, so every binding receives the same
            // instance.
            get { return this.selectFilePathCommand ?? (this.selectFilePathCommand = new RelayCommand(this.SelectFilePath)); }
        }

        private void SelectFilePath(object param)
        {
            string newPath = DialogService.SelectFileName(DialogService.DirectoryList.GeneralFileDir, false, "correction files (*.ct5)|*.ct5|All files (*.*)|*.*");
            // A null result from the dialog leaves the current path unchanged.
            if (newPath != null) this.Value = newPath;
        }


        public bool CanRemove
        {
            // After Cleanup the owner is null, so this yields false and the command's can-execute
            // check switches removal off.
            get { return removable != null && removable.CanRemove(this); }
        }

        private RelayCommand remove;
        public ICommand RemoveCommand
        {
            get
            {
                return this.remove ?? (this.remove = new RelayCommand(this.Remove, c => this.CanRemove));
            }
        }

        private void Remove(object p)
        {
            removable.Remove(this);
        }
    }
}
