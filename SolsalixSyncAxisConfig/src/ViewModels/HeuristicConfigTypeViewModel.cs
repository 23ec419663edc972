/*
 * Edits one heuristic entry whose reduction curve sits in the model's list at the given index. The
 * constructor wraps that list slot in a curve view model, and validation, error text and model
 * updates then pass to that curve. The edit command opens a points dialog on the curve. On accept
 * it writes the curve's model back into the same slot; otherwise it rolls the curve back.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System.Text;
using System.Windows.Input;
using System.Linq.Expressions;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class HeuristicConfigTypeViewModel : ObservableEntity
    {
        private Model.Entities.HeuristicConfigType model;
        private CharacteristicCurveLengthVelTypeViewModel dynamicReductionFunction;

        private RelayCommand editReductionFunctionCommand;

        /// <summary>
        /// Holds -1 until the constructor stores the caller's index, which both the list lookup and
        /// Title use.
        /// </summary>
        private int _index = -1;

        public HeuristicConfigTypeViewModel(HeuristicConfigType model, int index, int hierarchyLevel)
            : base(hierarchyLevel)
        {
            _index = index;
            this.model = model ?? new HeuristicConfigType();

            // Without a list, as in the substituted default, no curve is built; the index must lie
            // within the list.
            if (this.model.DynamicReductionFunctions?.DynamicReductionFunction != null)
                dynamicReductionFunction = new CharacteristicCurveLengthVelTypeViewModel(this.model.DynamicReductionFunctions.DynamicReductionFunction[_index], hierarchyLevel + 1);
        }

        public override string GetError()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(MakeErrorString());
            // Here and in the overrides below a model without a list has no curve to consult.
            sb.Append(MakeErrorString("Dynamic Reduction Function", dynamicReductionFunction?.GetError()));
            return sb.ToString();
        }

        public override bool IsValid()
        {
            return base.IsValid() && (dynamicReductionFunction == null || dynamicReductionFunction.IsValid());
        }

        public override void UpdateModel()
        {
            base.UpdateModel();
            dynamicReductionFunction?.UpdateModel();
        }

        public override void Validate()
        {
            base.Validate();
            dynamicReductionFunction?.Validate();
        }

        public Model.Entities.HeuristicConfigType Model
        {
            get { return model; }
        }

        /// <summary>
        /// The index is zero-based and the title is one-based, so index 0 reads "Heuristic Curve 1"
        /// and index 2 reads "Heuristic Curve 3".
        /// </summary>
        public string Title { get { return string.Format("Heuristic Curve {0}", _index + 1); } }

        public CharacteristicCurveLengthVelTypeViewModel DynamicReductionFunction { get { return dynamicReductionFunction; } }

        public ICommand EditReductionFunctionCommand
        {
            get
            {
                if (editReductionFunctionCommand == null)
                {
                    // The command is always executable, and it is created once on first read and
                    // reused after that.
                    editReductionFunctionCommand = new RelayCommand(
                        x => EditReductionFunction(x)
                      , x => true);
                }
                return editReductionFunctionCommand;
            }
        }


        private void EditReductionFunction(object param)
        {
            // AddNew is called on the curve before the dialog is built from the curve's DataPoint
            // and Chart collections.
            dynamicReductionFunction.AddNew();
            var dlg = Mvvm.DialogService.FetchEditDataPointLengthVelsDialog(dynamicReductionFunction.DataPoint, dynamicReductionFunction.Chart, "Edit Reduction Function Points");

            // ShowDialog returns a nullable bool, so only an explicit true counts as accept; false
            // or null both lead to Undo.
            if (dlg.ShowDialog() == true)
            {
                dynamicReductionFunction.UpdateModel();
                // Writes back to the slot the constructor read from, so the list keeps its order
                // and length.
                model.DynamicReductionFunctions.DynamicReductionFunction[_index] = dynamicReductionFunction.Model;
                // Passes null instead of a single property name after the whole curve has been
                // replaced.
                OnNotifyPropertyChanged(null);
            }
            else
                dynamicReductionFunction.Undo();
        }
    }
}
