/*
 * Wraps the scan device section as a fixed list of scan device view models plus two child sections
 * for the scan head's dynamic limits and calculation dynamics. The device list is built once from
 * the model's array, and this type has no add or remove. Changes of any child are re-raised here
 * under the child's property name. UpdateModel first updates each child and then rebuilds the
 * device array and reattaches the two head models, so the model matches the children in list
 * order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    /// <summary>
    /// The scan device section: the scan devices, the dynamic limits of the scan head and the
    /// dynamics used for the calculation.
    /// </summary>
    public class ScanDeviceConfigTypeViewModel : ObservableEntity
    {
        private ScanDeviceConfigType model;
        private List<ScanDeviceTypeViewModel> scanDevices;
        private ScanHeadDynamicLimitsTypeViewModel scanHeadDynamicLimits;
        private ScanHeadCalculationDynamicsTypeViewModel scanHeadCalculationDynamics;

        public ScanDeviceConfigTypeViewModel(ScanDeviceConfigType model, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new ScanDeviceConfigType().InitNew();
            // A null device array gives an empty list. Each device receives its 0-based index in
            // the array along with the shared "ScanDevice" name.
            this.scanDevices = (this.model.ScanDevice ?? new ScanDeviceType[0])
                .Select((x, i) => new ScanDeviceTypeViewModel(x, i, CreateObjectPath("ScanDevice"), hierarchyLevel + 1))
                .ToList();
            // The two head sections are created without an object path argument.
            this.scanHeadDynamicLimits = new ScanHeadDynamicLimitsTypeViewModel(this.model.ScanHeadDynamicLimits, hierarchyLevel + 1);
            this.scanHeadCalculationDynamics = new ScanHeadCalculationDynamicsTypeViewModel(this.model.ScanHeadCalculationDynamics, hierarchyLevel + 1);
            // This reattaches the children's models, so the model refers to the objects being
            // edited even when a section was null.
            this.model.ScanHeadDynamicLimits = this.scanHeadDynamicLimits.Model;
            this.model.ScanHeadCalculationDynamics = this.scanHeadCalculationDynamics.Model;

            // Only devices present at construction are subscribed; the list does not change
            // afterwards.
            foreach (var scanDevice in scanDevices)
                scanDevice.PropertyChanged += OnChildChanged;
            this.scanHeadDynamicLimits.PropertyChanged += OnChildChanged;
            this.scanHeadCalculationDynamics.PropertyChanged += OnChildChanged;
        }

        private void OnChildChanged(object sender, PropertyChangedEventArgs e)
        {
            OnNotifyPropertyChanged(e.PropertyName);
        }

        public ScanDeviceConfigType Model
        {
            get { return model; }
        }

        public IEnumerable<ScanDeviceTypeViewModel> ScanDevices
        {
            get { return scanDevices; }
        }

        public ScanHeadDynamicLimitsTypeViewModel ScanHeadDynamicLimits
        {
            get { return scanHeadDynamicLimits; }
        }

        public ScanHeadCalculationDynamicsTypeViewModel ScanHeadCalculationDynamics
        {
            get { return scanHeadCalculationDynamics; }
        }

        public override void UpdateModel()
        {
            base.UpdateModel();
            foreach (var scanDevice in scanDevices)
                scanDevice.UpdateModel();
            scanHeadDynamicLimits.UpdateModel();
            scanHeadCalculationDynamics.UpdateModel();
            // The array is rebuilt in list order. An empty list writes a zero-length array, not
            // null.
            model.ScanDevice = scanDevices.Select(x => x.Model).ToArray();
            model.ScanHeadDynamicLimits = scanHeadDynamicLimits.Model;
            model.ScanHeadCalculationDynamics = scanHeadCalculationDynamics.Model;
        }

        public override void Validate()
        {
            base.Validate();
            foreach (var scanDevice in scanDevices)
                scanDevice.Validate();
            scanHeadDynamicLimits.Validate();
            scanHeadCalculationDynamics.Validate();
        }

        public override bool IsValid()
        {
            // The check short-circuits from left to right. With no devices, All returns true and
            // only the head sections decide.
            return base.IsValid()
                && scanDevices.All(x => x.IsValid())
                && scanHeadDynamicLimits.IsValid()
                && scanHeadCalculationDynamics.IsValid();
        }

        public override string GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());
            foreach (var scanDevice in scanDevices)
                sb.Append(MakeErrorString(scanDevice.Title, scanDevice.GetError()));
            sb.Append(MakeErrorString("ScanHeadDynamicLimits", scanHeadDynamicLimits.GetError()));
            sb.Append(MakeErrorString("ScanHeadCalculationDynamics", scanHeadCalculationDynamics.GetError()));
            return sb.ToString();
        }
    }
}
