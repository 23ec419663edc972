/*
 * Binds an IP range scan entity, passing start and end addresses straight to it and checking each
 * against the IPAddress attribute when set; entity changes are raised again under the same name.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using System;
using System.ComponentModel.DataAnnotations;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class IPScanTypeViewModel : Mvvm.ObservableEntity
    {
        private IPScanType model;

        public IPScanTypeViewModel(IPScanType model, String objectPath, int hierarchyLevel) : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new IPScanType();
            this.model.PropertyChanged += OnModelPropertyChanged;
        }

        /// <summary>
        /// The null-conditional passes a null name on when the event arguments are null, instead of
        /// throwing.
        /// </summary>
        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) { OnNotifyPropertyChanged(e?.PropertyName); }

        public IPScanType Model { get { return this.model; } }

        [IPAddress]
        public string StartIp
        {
            get { return this.model.StartIp; }
            set
            {
                // The entity is written before validation, so an invalid address is still stored
                // and only reported as an error.
                this.model.StartIp = value;
                Validate(() => this.StartIp);
            }
        }

        [IPAddress]
        public string EndIp
        {
            get { return this.model.EndIp; }
            set
            {
                this.model.EndIp = value;
                Validate(() => this.EndIp);
            }
        }

    }
}
