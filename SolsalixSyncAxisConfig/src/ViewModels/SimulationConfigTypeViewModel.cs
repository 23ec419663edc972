/*
 * Shows a simulation settings entity to data binding, passing each property straight through to
 * the entity. Most setters raise a change notification; BinaryOutput and DisableFileOutput raise
 * it only when the value really changes. The output directory can also be chosen through a command
 * that opens a directory picker and writes the result through the same property.
 */
using System;
using System.Security;
using System.Windows.Input;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class SimulationConfigTypeViewModel : ObservableEntity
    {
        private SimulationConfigType model;
        private RelayCommand selectSimOutputFileDirectoryCommand;

        public SimulationConfigTypeViewModel(SimulationConfigType model, String objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            // A null entity becomes a fresh one, so the pass-through properties always have an
            // entity to read and write.
            this.model = model ?? new SimulationConfigType();
        }

        public SimulationConfigType Model
        {
            get
            {
                return model;
            }
        }

        /// <summary>
        /// Adds nothing to the base checks, since this object has no child view models to ask.
        /// </summary>
        public override bool IsValid()
        {
            return base.IsValid();
        }

        public override void Validate()
        {
            base.Validate();
        }

        /// <summary>
        /// Writes straight to the entity and raises no change notification of its own.
        /// </summary>
        public bool SimulationMode
        {
            get { return model.SimulationMode; }
            set
            {
                model.SimulationMode = value;
            }
        }

        public string SimulationModeToolTip
        {
            get {
                return "The SimulationMode parameter determines whether the simulation mode is activated or not. If true, the syncAXIS control instance will not communicate with any Hardware device (except the XL SCAN Dongle) but write the trajectory planning results into a text file.";
            }
        }

        /// <summary>
        /// Created on first read and then reused, so every binding gets the same command instance.
        /// </summary>
        public ICommand SelectSimOutputFileDirectoryCommand
        {
            get
            {
                if (this.selectSimOutputFileDirectoryCommand == null)
                {
                    this.selectSimOutputFileDirectoryCommand = new RelayCommand(this.SelectSimOutputFileDirectory);
                }
                return this.selectSimOutputFileDirectoryCommand;
            }
        }

        private void SelectSimOutputFileDirectory(object parameter)
        {
            // A null result leaves the directory unchanged. Any other path goes through the setter
            // so the change is announced.
            var selectedDirectory = DialogService.SelectDirectory(null);
            if (selectedDirectory != null)
            {
                this.SimOutputFileDirectory = selectedDirectory;
            }
        }

        public string SimOutputFileDirectory
        {
            get
            {
                return model.SimOutputFileDirectory;
            }
            set
            {
                // Notifies on every assignment, even when the path is the same as before.
                model.SimOutputFileDirectory = value;
                OnNotifyPropertyChanged(() => this.SimOutputFileDirectory);
            }
        }

        public string SimOutputFileDirectoryToolTip
        {
            get
            {
                return "Directory path for the simulation output files.";
            }
        }      

        public bool BinaryOutput
        {
            get { return model.BinaryOutput; }
            set
            {
                // The equality check avoids a notification when a binding writes back the value it
                // already has.
                if (model.BinaryOutput != value)
                {
                    model.BinaryOutput = value;
                    OnNotifyPropertyChanged(() => this.BinaryOutput);
                }
            }
        }

        public bool DisableFileOutput
        {
            get { return model.DisableFileOutput; }
            set
            {
                // Same rule as BinaryOutput: only a real change is stored and announced.
                if (model.DisableFileOutput != value)
                {
                    model.DisableFileOutput = value;
                    OnNotifyPropertyChanged(() => this.DisableFileOutput);
                }
            }
        }
    }
}
