/*
 * Wraps one ScanDeviceType entity for editing and keeps the entity and a set of child view models
 * in step. The constructor fills in a missing entity and correction file list, and it turns on
 * alignment and base part displacement, so every instance starts with all three children present.
 * Edits to the name and to the optional transforms go straight into the entity. The correction
 * file list is copied back on each of its property changes and on UpdateModel. Validate, GetError,
 * IsValid and UpdateModel recurse into the correction file list and into whichever transforms are
 * switched on, and entity property changes are re-raised under the same names.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Solsalix.SyncAxisConfig.Mvvm;
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class ScanDeviceTypeViewModel : ObservableEntity
    {
        /// <summary>
        /// Zero-based position of this device, read only by Title.
        /// </summary>
        private int index;
        private ScanDeviceType model;
        private CorrectionFileListTypeViewModel correctionFileList;
        /// <summary>
        /// Cache for Names, built on the first read.
        /// </summary>
        private List<ScanDeviceNameType?> names;
        private bool showAlignment;
        /// <summary>
        /// Kept after HasAlignment is turned off, so turning it back on restores the same transform
        /// and its values instead of creating a fresh one.
        /// </summary>
        private TransformationTypeViewModel alignment;
        private bool showBasePartDisplacement;
        /// <summary>
        /// Kept after HasBasePartDisplacement is turned off, with the same reuse as alignment.
        /// </summary>
        private TransformationTypeViewModel basePartDisplacement;


        public ScanDeviceTypeViewModel(ScanDeviceType model, int index, string objectPath, int hierarchyLevel) : base(objectPath, hierarchyLevel)
        {
            this.index = index;

            this.model             = model ?? new ScanDeviceType();
            this.model.CorrectionFileList = this.model.CorrectionFileList ?? new CorrectionFileListType();

            this.correctionFileList = new CorrectionFileListTypeViewModel(this.model.CorrectionFileList, CreateObjectPath("CorrectionFileList"), hierarchyLevel + 1);
            // A device always gets at least one correction file path entry: an empty list gets one
            // added through the list view model's add command.
            if (this.correctionFileList.Count == 0)
            {
                correctionFileList.AddCorrectionFilePathCommand.Execute(null);
            }
            // Any property change on the list view model re-points the entity at the list's model
            // and refreshes CorrectionFiles.
            this.correctionFileList.PropertyChanged += OnCorrectionFileListChanged;
            // Goes through the Name setter. When the entity has no name, null still differs from
            // the stored enum, so the setter writes the default value with NameSpecified false and
            // raises a change.
            this.Name = this.model.NameSpecified ? this.model.Name : (ScanDeviceNameType?)null;

            // Child view models are built here only for transforms the entity already has; the
            // HasAlignment and HasBasePartDisplacement assignments below create any that are
            // missing.
            if (this.model.Alignment != null)
            {
                this.alignment = new TransformationTypeViewModel(this.model.Alignment, CreateObjectPath("Alignment"), hierarchyLevel + 1);
            }

            if (this.model.BasePartDisplacement != null)
            {
                this.basePartDisplacement = new TransformationTypeViewModel(this.model.BasePartDisplacement, CreateObjectPath("BasePartDisplacement"), hierarchyLevel + 1);
            }

            // When the entity has no alignment, setting true creates one with
            // TransformationType.CreateNew and wraps it in a view model. When the entity already
            // has one, the setter does nothing.
            this.HasAlignment = true;
            this.HasBasePartDisplacement = true;

            // Entity property changes are re-raised on this view model under the same property
            // name, so bindings to pass-through properties such as Name refresh.
            this.model.PropertyChanged += (x, e) =>
            {
                this.OnNotifyPropertyChanged(e.PropertyName);
            };
        }

        public string Title
        {
            // Shows a one-based number, e.g. index 0 gives "Scan Device 1".
            get { return string.Format("Scan Device {0}", index + 1); }
        }

        void SetCorrectionFileList()
        {
            // Points the entity at the list view model's current model object.
            model.CorrectionFileList = this.correctionFileList.Model;
        }

        void OnCorrectionFileListChanged(object sender, PropertyChangedEventArgs e)
        {
            SetCorrectionFileList();
            OnNotifyPropertyChanged(() => CorrectionFiles);
        }

        public ScanDeviceType Model { get { return model; } }

        /// <summary>
        /// Copies only the two Show flags from another instance; entity data and the Has flags stay
        /// as they are.
        /// </summary>
        public void ResetState(ScanDeviceTypeViewModel other)
        {
            ShowAlignment = other.ShowAlignment;
            ShowBasePartDisplacement = other.ShowBasePartDisplacement;
        }

        #region ObservableEntity

        public override void Validate()
        {
            base.Validate();
            this.correctionFileList.Validate();
            // Only transforms that are switched on are validated; a switched-off one keeps its
            // view model but is ignored.
            if (HasAlignment)
            {
                this.alignment.Validate();
            }
            if (HasBasePartDisplacement)
            {
                this.basePartDisplacement.Validate();
            }
        }

        public override string GetError()
        {
            var result = new StringBuilder();
            // The entity's own errors come first, then each child's errors tagged with its
            // property name.
            result.Append(MakeErrorString());
            if (correctionFileList != null)
            {
                result.Append(MakeErrorString("CorrectionFileList", this.correctionFileList.GetError()));
            }
            if (HasAlignment)
            {
                result.Append(MakeErrorString("Alignment", this.alignment.GetError()));
            }
            if (HasBasePartDisplacement)
            {
                result.Append(MakeErrorString("BasePartDisplacement", this.basePartDisplacement.GetError()));
            }
            return result.ToString();
        }

        public override bool IsValid()
        {
            // Evaluates left to right and stops at the first failure; a switched-off transform
            // counts as valid.
            return (base.IsValid()
                    && ((HasAlignment == false) || alignment.IsValid())
                    && ((HasBasePartDisplacement == false) || basePartDisplacement.IsValid())
                    && (CorrectionFileList == null || CorrectionFileList.IsValid()));
        }

        public override void UpdateModel()
        {
            base.UpdateModel();
            // The list view model must update its model before SetCorrectionFileList copies that
            // model reference into the entity.
            this.correctionFileList.UpdateModel();
            SetCorrectionFileList();

            if (HasAlignment)
            {
                // The child updates first, then the entity takes the child's model, so the values
                // of an alignment that was re-enabled after a toggle are written back.
                this.alignment.UpdateModel();
                this.model.Alignment = this.alignment.Model;
            }

            if (HasBasePartDisplacement)
            {
                this.basePartDisplacement.UpdateModel();
                this.model.BasePartDisplacement = this.basePartDisplacement.Model;
            }
        }

        #endregion

        #region Properties

        public CorrectionFileListTypeViewModel CorrectionFileList
        {
            get { return this.correctionFileList; }
        }

        public IEnumerable<CorrectionFilePathTypeViewModel> CorrectionFiles
        {
            // Returns a new list copy on each read, so the change raised by
            // OnCorrectionFileListChanged makes bindings see the current paths.
            get { return CorrectionFileList == null ? null : CorrectionFileList.CorrectionFilePaths.ToList(); }
        }

        public ScanDeviceNameType? Name
        {
            get
            {
                if (!model.NameSpecified)
                {
                    return null;
                }
                else
                {
                    return model.Name;
                }
            }
            set
            {
                // Writes when the value differs, or when the incoming value equals the stored enum
                // while NameSpecified is false. For example, stored Name A with NameSpecified
                // false and incoming value A sets NameSpecified to true.
                if ((value != model.Name) || (value.HasValue && !model.NameSpecified))
                {
                    // Null stores the enum default with NameSpecified false, which the getter
                    // reports as null.
                    model.Name = value.GetValueOrDefault();
                    model.NameSpecified = value.HasValue;
                    OnNotifyPropertyChanged(() => Name);
                }
            }
        }

        public IEnumerable<ScanDeviceNameType?> Names
        {
            get
            {
                if (names == null)
                {
                    // All enum values with a leading null entry, so a selection can clear the
                    // name.
                    names = Enum.GetValues(typeof(ScanDeviceNameType)).Cast<ScanDeviceNameType?>().ToList();
                    names.Insert(0, null);
                }

                return names;
            }
        }

        public bool ShowAlignment
        {
            get { return showAlignment; }
            set
            {
                showAlignment = value;
                OnNotifyPropertyChanged(() => ShowAlignment);
            }
        }

        public bool HasAlignment
        {
            // The entity's Alignment reference alone decides whether alignment is on.
            get { return this.model.Alignment != null; }
            set
            {
                if (value != HasAlignment)
                {
                    if (value)
                    {
                        if (this.alignment == null)
                        {
                            // The existing view model is reused when there is one. Otherwise
                            // model.Alignment is null here, so a new transform comes from
                            // CreateNew.
                            this.alignment = new TransformationTypeViewModel(model.Alignment ?? TransformationType.CreateNew(), CreateObjectPath("Alignment"), hierarchyLevel + 1);
                        }
                        this.model.Alignment = this.alignment.Model;
                    }
                    else
                    {
                        // Only the entity reference is cleared; the view model is kept for a later
                        // re-enable.
                        this.model.Alignment = null;
                    }
                    OnNotifyPropertyChanged(() => HasAlignment);
                    // Alignment's getter depends on HasAlignment, so both names are raised.
                    OnNotifyPropertyChanged(() => Alignment);
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public TransformationTypeViewModel Alignment
        {
            // Returns null while switched off, even though the retained view model still exists.
            get { return HasAlignment == false ? null : alignment; }
        }

        public bool ShowBasePartDisplacement
        {
            get { return showBasePartDisplacement; }
            set
            {
                showBasePartDisplacement = value;
                OnNotifyPropertyChanged(() => ShowBasePartDisplacement);
            }
        }

        public bool HasBasePartDisplacement
        {
            get { return this.model.BasePartDisplacement != null; }
            set
            {
                if (value != HasBasePartDisplacement)
                {
                    if (value)
                    {
                        if (this.basePartDisplacement == null)
                        {
                            // Same reuse rule as alignment; a missing transform is created with
                            // CreateNew.
                            this.basePartDisplacement = new TransformationTypeViewModel(model.BasePartDisplacement ?? TransformationType.CreateNew(), CreateObjectPath("BasePartDisplacement"), hierarchyLevel + 1);
                        }
                        this.model.BasePartDisplacement = this.basePartDisplacement.Model;
                    }
                    else
                    {
                        // Only the entity reference is cleared; the view model is kept for a later
                        // re-enable.
                        this.model.BasePartDisplacement = null;
                    }
                    OnNotifyPropertyChanged(() => HasBasePartDisplacement);
                    OnNotifyPropertyChanged(() => BasePartDisplacement);
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public TransformationTypeViewModel BasePartDisplacement
        {
            // Returns null while switched off, even though the retained view model still exists.
            get { return HasBasePartDisplacement == false ? null : basePartDisplacement; }
        }

        #endregion
    }
}
