/*
 * Exposes a LogConfigType for editing. The path, level and console and file flags pass straight
 * through to the model. The model stores the backup count and file size as text, and these are
 * shown here as integers, falling back to defaults when the text does not parse. A command opens a
 * file-name dialog and writes the chosen path into LogfilePath. UpdateModel writes the two
 * integers back as text, which turns unparsable text into the fallback values.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class LogConfigTypeViewModel : ObservableEntity
    {
        #region fields

        private LogConfigType model;



        /// <summary>
        /// Created on the first read of SelectLogfilePathCommand and reused after that.
        /// </summary>
        private RelayCommand selectLogfilePathCommand;

        #endregion fields

        #region ctor

        /// <summary>
        /// The hierarchy level is fixed at 1 for this view model.
        /// </summary>
        public LogConfigTypeViewModel(LogConfigType model, string objectPath)
            : base(objectPath, 1)
        {
            this.model = model ?? new LogConfigType();
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
        }

        #endregion ctor


        #region proxies
        public LogConfigType Model
        {
            get { return this.model; }
        }

        public ICommand SelectLogfilePathCommand
        {
            get
            {
                if (this.selectLogfilePathCommand == null)
                {
                    this.selectLogfilePathCommand = new RelayCommand(param => this.SelectLogfilePath(param));
                }

                return this.selectLogfilePathCommand;
            }
        }

        private void SelectLogfilePath(object parameter)
        {
            // An empty file name is accepted by the dialog call. A null result leaves the current
            // path as it was.
            string path = DialogService.SelectFileName(DialogService.DirectoryList.LogDir, emptyFilenameAllowed: true);
            if (path != null)
            {
                this.LogfilePath = path;
            }
        }

        /// <summary>
        /// Requires 1 to 255 characters. The setter does not call Validate, so these attributes are
        /// checked only when validation runs for this property or the whole object.
        /// </summary>
        [Required]
        [StringLength(255, MinimumLength = 1)]
        public string LogfilePath
        {
            get { return this.model.LogfilePath; }
            set
            {
                this.model.LogfilePath = value;
            }
        }

        public LogConfigTypeLoglevel Loglevel
        {
            get { return this.model.Loglevel; }
            set
            {
                this.model.Loglevel = value;
            }
        }

        public bool EnableConsoleLogging
        {
            get { return this.model.EnableConsoleLogging; }
            set
            {
                this.model.EnableConsoleLogging = value;
            }
        }

        public bool EnableFilelogging
        {
            get { return this.model.EnableFilelogging; }
            set
            {
                this.model.EnableFilelogging = value;
            }
        }
        
       
        #endregion proxies


        #region update model

        public override void UpdateModel()
        {
            base.UpdateModel();

            // Values round-trip through the getters: "abc" becomes "0" for the backup count and
            // "1" for the size, while "007" becomes "7".
            this.model.MaxBackupFileCount = this.MaxBackupFileCount.ToString();
            this.model.MaxLogfileSize = this.MaxLogfileSize.ToString();
        }

        #endregion update model


        [Range(0, Int32.MaxValue)]
        public int MaxBackupFileCount
        {
            get
            {
                int result;
                // Null or non-numeric text reads as 0, which is the lower bound of the Range
                // attribute.
                if (Int32.TryParse(this.model.MaxBackupFileCount, out result)) { return result; }
                return 0;
            }

            set
            {
                this.model.MaxBackupFileCount = value.ToString();
                // Only the backup count is validated when set. The text is stored first, so a
                // negative count is kept even when it fails validation.
                this.Validate(() => MaxBackupFileCount);
            }
        }

        [Range(1, Int32.MaxValue)]
        public int MaxLogfileSize
        {
            get
            {
                int result;
                if (Int32.TryParse(this.model.MaxLogfileSize, out result)) { return result; }
                // The fallback of 1 matches the Range lower bound, so unparsable text never reads
                // as an invalid size.
                return 1;
            }

            set
            {
                this.model.MaxLogfileSize = value.ToString();
            }
        }
    }
}
