/*
 * Edits a laser pin-out value kept as text, accepted as a decimal or 0x-prefixed digit from 0 to
 * 3. The constructor copies the entity's text into the editable field only if it parses as hex
 * within that range; otherwise the field starts null while the entity keeps its text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Solsalix.SyncAxisConfig.Model.Entities;


namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class LaserPinOutTypeViewModel : Mvvm.ObservableEntity
    {
        private LaserPinOutType model;

        private string value;

        public LaserPinOutTypeViewModel(LaserPinOutType model, int hierarchyLevel) : base(nameof(LaserPinOutType), hierarchyLevel)
        {
            // A missing entity is replaced by one holding "0", but the field stays null because
            // the check below runs only on a supplied model.
            this.model = model ?? new LaserPinOutType { Value = "0" };

            if (model != null && !string.IsNullOrWhiteSpace(model.Value))
            {
                short i;
                var parsable = model.Value;
                // The prefix is stripped because AllowHexSpecifier does not accept it: "0x2"
                // parses as 2 and is kept, "0x7" parses as 7 and is dropped.
                if (parsable.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase))
                    parsable = parsable.Substring(2);
                if (Int16.TryParse(parsable, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out i))
                    if ((i >= 0) && (i < 4))
                        this.value = model.Value;
            }
        }

        public LaserPinOutType Model { get { return model; } }

        public override void UpdateModel()
        {
            // Fills the entity from the field only when the entity has no value at all.
            if (this.model.Value == null)
                this.model.Value = this.Value;
            base.UpdateModel();
        }

        public string Unit
        {
            get { return model.Format; }
        }

        [Required]
        [RegularExpression("(0x[0-3])|(0X[0-3])|([0-3])")]
        public string Value
        {
            get { return value; }
            set
            {
                this.value = value;
                model.Value = value;

                if (!this.Validate(() => this.Value))
                    this.OnNotifyPropertyChanged(() => this.Value);
            }
        }
    }
}
