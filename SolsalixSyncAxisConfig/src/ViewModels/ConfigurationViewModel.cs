using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Solsalix.SyncAxisConfig.Model;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// One open configuration, with one view model per section. FileName is a generated name
    /// without a directory until the configuration is saved; a configuration opened from a file
    /// carries the file's path.
    /// </summary>
    public class ConfigurationViewModel : ObservableEntity
    {
        private static int newFileCount = 0;

        private Configuration model;
        private string fileName;
        private string savedXml;
        private bool isXmlVisible;
        private NavigationViewModel navigation;
        private RelayCommand saveFileCommand;
        private RelayCommand saveFileAsCommand;

        private GeneralConfigTypeViewModel generalConfig;
        private RTCConfigTypeViewModel rtcConfig;
        private ScanDeviceConfigTypeViewModel scanDeviceConfig;
        private LaserConfigTypeViewModel laserConfig;
        private IOInitialisationConfigTypeViewModel ioInitialisationConfig;
        private TrajectoryConfigTypeViewModel trajectoryConfig;
        private StageConfigTypeViewModel stageConfig;
        private MotionDecompositionConfigTypeViewModel motionDecompositionConfig;

        public ConfigurationViewModel(Configuration model, string fileName)
            : base("Configuration", 0)
        {
            this.model = model ?? ConfigurationFactory.NewConfigruation();
            this.fileName = fileName;

            generalConfig = new GeneralConfigTypeViewModel(this.model.GeneralConfig, CreateObjectPath("GeneralConfig"), hierarchyLevel);
            rtcConfig = new RTCConfigTypeViewModel(this.model.RTCConfig, CreateObjectPath("RTCConfig"), hierarchyLevel);
            scanDeviceConfig = new ScanDeviceConfigTypeViewModel(this.model.ScanDeviceConfig, CreateObjectPath("ScanDeviceConfig"), hierarchyLevel);
            laserConfig = new LaserConfigTypeViewModel(this.model.LaserConfig, CreateObjectPath("LaserConfig"));
            ioInitialisationConfig = new IOInitialisationConfigTypeViewModel(this.model.IOInitialisationConfig, CreateObjectPath("IOInitialisationConfig"), hierarchyLevel);
            trajectoryConfig = new TrajectoryConfigTypeViewModel(this.model.TrajectoryConfig, CreateObjectPath("TrajectoryConfig"), hierarchyLevel);
            stageConfig = new StageConfigTypeViewModel(this.model.StageConfig, CreateObjectPath("StageConfig"), hierarchyLevel);
            motionDecompositionConfig = new MotionDecompositionConfigTypeViewModel(this.model.MotionDecompositionConfig, CreateObjectPath("MotionDecompositionConfig"), hierarchyLevel);
            // Sections created for a missing model part are put into the configuration.
            SetSectionModels();

            foreach (ObservableEntity section in Sections)
                section.PropertyChanged += OnSectionChanged;
            savedXml = CurrentXml();
        }

        /// <summary>
        /// A generated name for a configuration never saved, e.g. "Configuration1.xml". It has no
        /// directory, which tells it apart from the path of a saved file.
        /// </summary>
        public static string CreateNewFileName()
        {
            newFileCount++;
            return string.Format("Configuration{0}.xml", newFileCount);
        }

        private void OnSectionChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsXmlVisible)
                OnNotifyPropertyChanged(() => XmlText);
        }

        private IEnumerable<ObservableEntity> Sections
        {
            get
            {
                return new ObservableEntity[] { generalConfig, rtcConfig, scanDeviceConfig, laserConfig, ioInitialisationConfig, trajectoryConfig, stageConfig, motionDecompositionConfig };
            }
        }

        /// <summary>
        /// Puts the section models into the configuration. The IO initialisation is optional and
        /// is kept only while one of its parts is switched on.
        /// </summary>
        private void SetSectionModels()
        {
            model.GeneralConfig = generalConfig.Model;
            model.RTCConfig = rtcConfig.Model;
            model.ScanDeviceConfig = scanDeviceConfig.Model;
            model.LaserConfig = laserConfig.Model;
            model.TrajectoryConfig = trajectoryConfig.Model;
            model.StageConfig = stageConfig.Model;
            model.MotionDecompositionConfig = motionDecompositionConfig.Model;
            model.IOInitialisationConfig = ioInitialisationConfig.HasDefaultOutputs || ioInitialisationConfig.HasLaserInitSequence || ioInitialisationConfig.HasLaserShutdownSequence
                ? ioInitialisationConfig.Model : null;
        }

        #region Properties

        public Configuration Model
        {
            get { return model; }
        }

        public string FileName
        {
            get { return fileName; }
            private set
            {
                if (fileName != value)
                {
                    fileName = value;
                    OnNotifyPropertyChanged(() => FileName);
                }
            }
        }

        /// <summary>
        /// Whether the configuration as it would be saved differs from the one opened or last
        /// saved. Not every section passes on the changes of its parts, so the XML is compared.
        /// </summary>
        public bool HasChanges
        {
            get { return CurrentXml() != savedXml; }
        }

        private string CurrentXml()
        {
            UpdateModel();
            return Serializer.SerializeToString(model, false);
        }

        public bool IsMigrated
        {
            get { return model.IsMigrated; }
        }

        public string PreviousVersion
        {
            get { return model.PreviousVersion; }
        }

        public bool IsXmlVisible
        {
            get { return isXmlVisible; }
            set
            {
                if (isXmlVisible != value)
                {
                    isXmlVisible = value;
                    OnNotifyPropertyChanged(() => IsXmlVisible);
                    OnNotifyPropertyChanged(() => XmlText);
                }
            }
        }

        /// <summary>
        /// The configuration as it would be written, for the XML preview.
        /// </summary>
        public string XmlText
        {
            get
            {
                SetSectionModels();
                return Serializer.SerializeToString(model, true);
            }
        }

        public NavigationViewModel Navigation
        {
            get
            {
                if (navigation == null)
                    navigation = new NavigationViewModel(this);
                return navigation;
            }
        }

        public GeneralConfigTypeViewModel GeneralConfig { get { return generalConfig; } }
        public RTCConfigTypeViewModel RTCConfig { get { return rtcConfig; } }
        public ScanDeviceConfigTypeViewModel ScanDeviceConfig { get { return scanDeviceConfig; } }
        public LaserConfigTypeViewModel LaserConfig { get { return laserConfig; } }
        public IOInitialisationConfigTypeViewModel IOInitialisationConfig { get { return ioInitialisationConfig; } }
        public TrajectoryConfigTypeViewModel TrajectoryConfig { get { return trajectoryConfig; } }
        public StageConfigTypeViewModel StageConfig { get { return stageConfig; } }
        public MotionDecompositionConfigTypeViewModel MotionDecompositionConfig { get { return motionDecompositionConfig; } }

        #endregion

        #region Error/Validation/UpdateModel

        public override void Validate()
        {
            base.Validate();
            foreach (ObservableEntity section in Sections)
                section.Validate();
        }

        public override bool IsValid()
        {
            return base.IsValid() && Sections.All(x => x.IsValid());
        }

        public override string GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());
            sb.Append(MakeErrorString("GeneralConfig", generalConfig.GetError()));
            sb.Append(MakeErrorString("RTCConfig", rtcConfig.GetError()));
            sb.Append(MakeErrorString("ScanDeviceConfig", scanDeviceConfig.GetError()));
            sb.Append(MakeErrorString("LaserConfig", laserConfig.GetError()));
            sb.Append(MakeErrorString("IOInitialisationConfig", ioInitialisationConfig.GetError()));
            sb.Append(MakeErrorString("TrajectoryConfig", trajectoryConfig.GetError()));
            sb.Append(MakeErrorString("StageConfig", stageConfig.GetError()));
            sb.Append(MakeErrorString("MotionDecompositionConfig", motionDecompositionConfig.GetError()));
            return sb.ToString();
        }

        public override void UpdateModel()
        {
            base.UpdateModel();
            foreach (ObservableEntity section in Sections)
                section.UpdateModel();
            SetSectionModels();
        }

        #endregion

        #region Save

        /// <summary>
        /// Writes the sections into the model, validates them and writes the configuration as XML
        /// to the stream. It is written even when it has errors; the returned list holds the
        /// validation errors and the schema errors and is empty when there are none.
        /// </summary>
        public List<string> Save(Stream stream)
        {
            UpdateModel();
            Validate();
            var errors = new List<string>();
            if (!IsValid())
                errors.Add(GetError());
            Serializer.Serialize(stream, model, true, x => errors.AddRange(x));
            return errors;
        }

        /// <summary>
        /// Saves to the file, which then becomes this configuration's FileName.
        /// </summary>
        public List<string> SaveFile(string fileName)
        {
            List<string> errors;
            using (var stream = new FileStream(fileName, FileMode.Create))
                errors = Save(stream);
            RemoveBackup();
            FileName = fileName;
            // Save has already written the sections into the model.
            savedXml = Serializer.SerializeToString(model, false);
            return errors;
        }

        public ICommand SaveFileCommand
        {
            get
            {
                if (saveFileCommand == null)
                    saveFileCommand = new RelayCommand(x => SaveFileAndShowErrors(FileName), CanSaveFile);
                return saveFileCommand;
            }
        }

        /// <summary>
        /// Save needs a file name with a directory, i.e. a file saved or opened before.
        /// </summary>
        private bool CanSaveFile(object param)
        {
            return !string.IsNullOrEmpty(Path.GetDirectoryName(FileName));
        }

        public ICommand SaveFileAsCommand
        {
            get
            {
                if (saveFileAsCommand == null)
                    saveFileAsCommand = new RelayCommand(SaveFileAs);
                return saveFileAsCommand;
            }
        }

        private void SaveFileAs(object param)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog()
            {
                Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*",
                DefaultExt = ".xml",
                FileName = Path.GetFileName(FileName)
            };
            if (dialog.ShowDialog() == true)
                SaveFileAndShowErrors(dialog.FileName);
        }

        private void SaveFileAndShowErrors(string fileName)
        {
            try
            {
                List<string> errors = SaveFile(fileName);
                if (errors.Any())
                    MessageBox.Show("The configuration was saved with errors:\n\n" + string.Join("\n", errors), "Configuration Errors", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not save file " + fileName + " (" + ex.Message + ")", "Save Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Backup

        private string BackupFileName
        {
            get { return Path.Combine(Path.GetTempPath(), "ConfigurationBackup", Path.GetFileName(FileName)); }
        }

        /// <summary>
        /// Keeps a copy of a configuration with unsaved changes in the temporary folder while
        /// another configuration is edited; saving or RemoveBackup deletes it.
        /// </summary>
        public void Backup()
        {
            if (HasChanges)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(BackupFileName));
                using (var stream = new FileStream(BackupFileName, FileMode.Create))
                    Serializer.Serialize(stream, model, true);
            }
        }

        public void RemoveBackup()
        {
            if (File.Exists(BackupFileName))
                File.Delete(BackupFileName);
        }

        #endregion
    }
}
