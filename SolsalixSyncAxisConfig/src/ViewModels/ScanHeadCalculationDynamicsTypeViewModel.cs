/*
 * Wraps a ScanHeadCalculationDynamicsType with two child view models, one for its mark dynamics
 * and one for its jump dynamics. The constructor builds both children from the entity. It then
 * calls UpdateModel, so the entity's MarkDynamics and JumpDynamics point at the children's models
 * from the start. Validate, IsValid and GetError check the entity's own rules and then both
 * children. UpdateModel pushes child edits first and then re-assigns the children's models into
 * the entity.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Solsalix.SyncAxisConfig.Mvvm;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class ScanHeadCalculationDynamicsTypeViewModel : ObservableEntity
    {
        private ScanHeadCalculationDynamicsType model;
        private ScanHeadDynamicTypeViewModel markDynamics;
        private ScanHeadDynamicTypeViewModel jumpDynamics;

        public ScanHeadCalculationDynamicsTypeViewModel(ScanHeadCalculationDynamicsType model, int hierarchyLevel) : base(hierarchyLevel)
        {
            // A null argument is replaced by a fresh entity, so the field is set before the
            // children read from it.
            LoadModel(model ?? new ScanHeadCalculationDynamicsType());

            this.markDynamics = new ScanHeadDynamicTypeViewModel(this.model.MarkDynamics, CreateObjectPath("MarkDynamics"), hierarchyLevel + 1);
            this.jumpDynamics = new ScanHeadDynamicTypeViewModel(this.model.JumpDynamics, CreateObjectPath("JumpDynamics"), hierarchyLevel + 1);

            UpdateModel();
        }

        /// <summary>
        /// Ignores null and keeps the current entity. MarkDynamics and JumpDynamics are not
        /// rebuilt, so the next UpdateValues writes their models into the newly loaded entity.
        /// </summary>
        public void LoadModel(ScanHeadCalculationDynamicsType model)
        {
            if (model == null)
            {
                return;
            }

            this.model = model;
        }

        private void OnValueChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateValues();
        }

        public ScanHeadCalculationDynamicsType Model { get { return this.model; } }

        void UpdateValues()
        {
            // Each child updates its own model before the entity takes that model reference.
            this.markDynamics.UpdateModel();
            this.model.MarkDynamics = this.markDynamics.Model;

            this.jumpDynamics.UpdateModel();
            this.model.JumpDynamics = this.jumpDynamics.Model;
        }

        public override void Validate()
        {
            base.Validate();
            MarkDynamics.Validate();
            JumpDynamics.Validate();
        }

        public override void UpdateModel()
        {
            base.UpdateModel();
            UpdateValues();
        }

        public override bool IsValid()
        {
            return base.IsValid() &&
                MarkDynamics.IsValid() &&
                JumpDynamics.IsValid();
        }

        public override string GetError()
        {
            var result = new StringBuilder();
            result.Append(MakeErrorString());
            // Each child's errors are tagged with its property name after the entity's own errors.
            result.Append(MakeErrorString("MarkDynamics", MarkDynamics.GetError()));
            result.Append(MakeErrorString("JumpDynamics", JumpDynamics.GetError()));
            return result.ToString();
        }

        /// <summary>
        /// Replacing a child changes which model UpdateValues writes into the entity and which one
        /// validation checks.
        /// </summary>
        public ScanHeadDynamicTypeViewModel MarkDynamics { get { return this.markDynamics; } set { this.markDynamics = value; } }
        public ScanHeadDynamicTypeViewModel JumpDynamics { get { return this.jumpDynamics; } set { this.jumpDynamics = value; } }
    }
}
