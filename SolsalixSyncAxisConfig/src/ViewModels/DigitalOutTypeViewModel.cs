/*
 * Exposes a DigitalOutType entity's Value and Mask text for editing and checks each against its
 * data-annotation rules after every write. It also forwards the entity's own property changes
 * under the same names, and shows the entity's Format as Unit.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class DigitalOutTypeViewModel : ObservableEntity
    {
        private DigitalOutType model;

        public DigitalOutTypeViewModel(DigitalOutType model, int hierarchyLevel) : base("DigitalOutType", hierarchyLevel)
        {
            this.model = model ?? new DigitalOutType();
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
        }

        public DigitalOutType Model
        {
            get { return this.model; }
        }

        public string Unit
        {
            get { return this.model.Format; }
        }

        /// <summary>
        /// Accepts either 0x-prefixed hex or plain decimal, one to six characters long. For example
        /// "0xFF" passes, while "0x12345" fails on length. Unlike Mask, this property is Required,
        /// so a null value fails here.
        /// </summary>
        [Required]
        [RegularExpression(@"(0x[0-9a-fA-F]+|[0-9]+)")]
        [StringLength(6, MinimumLength = 1)]
        public string Value
        {
            get { return this.model.Value; }
            set
            {
                // The model is updated before validation, so text that breaks the rules still
                // reaches the entity.
                this.model.Value = value;
                this.Validate(() => Value);
            }
        }

        [RegularExpression(@"(0x[0-9a-fA-F]+|[0-9]+)")]
        [StringLength(6, MinimumLength = 1)]
        public string Mask
        {
            get { return this.model.Mask; }
            set
            {
                this.model.Mask = value;
                this.Validate(() => Mask);
            }
        }
    }
}
