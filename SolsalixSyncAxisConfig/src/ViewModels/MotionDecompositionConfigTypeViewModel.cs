/*
 * Edits a MotionDecompositionConfigType. The filter bandwidth is wrapped in a child view model,
 * and the heuristic config's dynamic reduction functions map to a fixed array of up to 99
 * HeuristicConfigTypeViewModel slots. Changing HeuristicCount adds or deletes functions in the
 * model one at a time and rebuilds the slots. Toggling HasDynamicReductionFunctions either creates
 * a single function or resets the model to none. GetError, IsValid, Validate and UpdateModel each
 * visit the base, then the filter bandwidth, then the first HeuristicCount slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel.DataAnnotations;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class MotionDecompositionConfigTypeViewModel : ObservableEntity
    {
        /// <summary>
        /// Caps both the slot array length and HeuristicCount.
        /// </summary>
        private const int MAX_HEURISTIC_COUNT = 99;


        #region fields

        private MotionDecompositionConfigType model;

        

        #endregion fields

        #region ctor

        private MotionDecompositionConfigTypeFilterBandwidthViewModel filterBandwidth;

        public MotionDecompositionConfigTypeViewModel(MotionDecompositionConfigType model, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new MotionDecompositionConfigType();

            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);

            // Ensures the child view model wraps the object the model holds; otherwise the child
            // would create an unattached instance of its own.
            if (this.model.FilterBandwidth == null)
            {
                this.model.FilterBandwidth = new MotionDecompositionConfigTypeFilterBandwidth();
            }

            this.filterBandwidth = new MotionDecompositionConfigTypeFilterBandwidthViewModel(this.Model.FilterBandwidth, this.hierarchyLevel + 1);
            this.FilterBandwidth.PropertyChanged += new PropertyChangedEventHandler(this.FilterBandwidth_PropertyChanged);
            
            // Model.HeuristicConfig must be non-null here, because SetHeuristics dereferences it
            // immediately. The slot array already exists, since field initializers run before the
            // constructor body.
            this.SetHeuristics(Model.HeuristicConfig);
        }

        public void ResetState(MotionDecompositionConfigTypeViewModel other)
        {
        }

        /// <summary>
        /// Writes to the model only when the value differs. The setter raises no notification
        /// itself.
        /// </summary>
        public bool HeuristicForJumpsOnly
        {
            get
            {
                return Model.HeuristicConfig.HeuristicForJumpsOnly;
            }
            set
            {
                if (value != Model.HeuristicConfig.HeuristicForJumpsOnly)
                {
                    Model.HeuristicConfig.HeuristicForJumpsOnly = value;
                }
            }
        }

        /// <summary>
        /// Rebuilds every slot from index 0, each time creating new view models over the same
        /// HeuristicConfigType. It requires at most 99 functions, because slot 99 does not exist.
        /// _heuristicCount is set directly, which skips the HeuristicCount clamp and its notices.
        /// When the function array is null, the method sets the flag to false and returns; with a
        /// null array, that flag change does nothing further.
        /// </summary>
        private void SetHeuristics(HeuristicConfigType model)
        {
            if (model.DynamicReductionFunctions == null)
            {
                model.DynamicReductionFunctions = new DynamicReductionFunctionType();
            }

            if (model.DynamicReductionFunctions.DynamicReductionFunction == null)
            {
                this.HasDynamicReductionFunctions = false;
                return;
            }

            for (int i = 0; i < model.DynamicReductionFunctions.DynamicReductionFunction.Length;i++)
            {
                this.heuristicConfig[i] = new HeuristicConfigTypeViewModel(model ?? new HeuristicConfigType(), i, this.hierarchyLevel + 1);
            }

            this._heuristicCount = Model.HeuristicConfig.DynamicReductionFunctions.DynamicReductionFunction.Length;

            if (this._heuristicCount > 0)
            {
                HasDynamicReductionFunctions = true;
            }
        }

        #endregion ctor

        /// <summary>
        /// Any change inside the bandwidth child is re-announced as a change of the whole
        /// FilterBandwidth property.
        /// </summary>
        void FilterBandwidth_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is MotionDecompositionConfigTypeFilterBandwidthViewModel)
            {
                OnNotifyPropertyChanged(() => FilterBandwidth);
            }
        }

        #region proxies

        public MotionDecompositionConfigType Model
        {
            get { return this.model; }
        }

        #endregion proxies


        #region validation

        /// <summary>
        /// Concatenates this object's errors, the bandwidth errors and each active slot's errors,
        /// labelling the slot errors "Heuristic Config".
        /// </summary>
        public override String GetError()
        {
            StringBuilder str = new StringBuilder();
            str.Append(MakeErrorString());
            str.Append(MakeErrorString("Filter Bandwidth", this.filterBandwidth.GetError()));
            for (int i = 0; i < this.HeuristicCount; i++)
            {
                str.Append(MakeErrorString( "Heuristic Config", heuristicConfig[i].GetError()));
            }
            return str.ToString();
        }

        public override void UpdateModel()
        {
            base.UpdateModel();

            this.filterBandwidth.UpdateModel();
            this.model.FilterBandwidth = this.filterBandwidth.Model;
            // model.HeuristicConfig is reassigned once per slot, so it ends up holding the last
            // slot's Model.
            for (int i = 0; i < this.HeuristicCount; i++)
            {
                heuristicConfig[i].UpdateModel();
                model.HeuristicConfig = this.heuristicConfig[i].Model;
            }
        }

        public override bool IsValid()
        {
            // Stops at the first invalid part: base, then bandwidth, then slots in order.
            if (!base.IsValid()) { return false; }
            if (!this.filterBandwidth.IsValid()) { return false; }
            for (int i = 0; i < this.HeuristicCount; i++)
            {
                if (!this.heuristicConfig[i].IsValid()) { return false; }
            }

            return true;
        }

        public override void Validate()
        {
            base.Validate();
            this.filterBandwidth.Validate();
            for (int i = 0; i < this.HeuristicCount; i++)
            {
                this.heuristicConfig[i].Validate();
            }
        }


        #endregion validation

        #region properties

        public MotionDecompositionConfigTypeFilterBandwidthViewModel FilterBandwidth
        {
            get 
            {
                return this.filterBandwidth;
            }
        }

        private HeuristicConfigTypeViewModel[] heuristicConfig = new HeuristicConfigTypeViewModel[MAX_HEURISTIC_COUNT];
        /// <summary>
        /// Returns a new list of the first HeuristicCount slots on every read, so a binding gets a
        /// fresh collection after each change notice.
        /// </summary>
        public IEnumerable<HeuristicConfigTypeViewModel> HeuristicConfig
        {
            get 
            {
                return heuristicConfig.Take(HeuristicCount).ToList();
            }
        }


        private int _heuristicCount;
        public int HeuristicCount
        {
            get 
            {
                // The getter caps the count at 99. The setter's clamp also keeps it at 1 or above,
                // so only the HasDynamicReductionFunctions path brings the count to zero.
                return Math.Min(MAX_HEURISTIC_COUNT, _heuristicCount); 
            }
            set 
            {
                // Clamps the value into the range 1..99, for example 0 becomes 1 and 150 becomes
                // 99.
                value = Math.Max(1, Math.Min(MAX_HEURISTIC_COUNT, value));
                    
                    if (value != _heuristicCount)
                    {
                        _heuristicCount = value;
                        OnNotifyPropertyChanged(() => HeuristicCount);
                        // The count and its notice change first, and then the model catches up.
                        // UpdateHeuristics reads the function array's Length, so that array must
                        // be non-null.
                        UpdateHeuristics(_heuristicCount);
                        OnNotifyPropertyChanged(() => HeuristicConfig);
                        
                    }
            }
        }

        /// <summary>
        /// Changes the model one rule at a time until it holds count rules: drops the last rule
        /// while count is below the array length, or adds one and rebuilds while above.
        /// </summary>
        private void UpdateHeuristics(int count)
        {
            // Shrinking example: count 2 with 4 functions clears slot 3 and deletes one function,
            // then clears slot 2 and deletes another.
            while (count < Model.HeuristicConfig.DynamicReductionFunctions.DynamicReductionFunction.Length)
            {
                heuristicConfig[Model.HeuristicConfig.DynamicReductionFunctions.DynamicReductionFunction.Length - 1] = null;
                Model.HeuristicConfig.DeleteOne();
            }
            // Growing runs a full slot rebuild after every single AddOne, so going from 1 to 4
            // rebuilds three times. Each rebuild also resets _heuristicCount to the new length.
            while(count > Model.HeuristicConfig.DynamicReductionFunctions.DynamicReductionFunction.Length)
            {
                Model.HeuristicConfig.AddOne(null);
                SetHeuristics(this.Model.HeuristicConfig);
            }

            if (_heuristicCount > 0)
            {
                HasDynamicReductionFunctions = true;
            }
        }

        /// <summary>
        /// When the flag is turned on with no functions, one function is added and the slots are
        /// rebuilt. The rebuild already sets _heuristicCount to 1, which makes the HeuristicCount =
        /// 1 assignment a no-op, so both notices are raised explicitly. The nested flag set inside
        /// SetHeuristics finds one function and does nothing, which ends the re-entry.
        /// </summary>
        private void HasDynamicReductionFunctions_Updated()
        {
            if (_hasDynamicReductionFunctions)
            {
                if (Model.HeuristicConfig.DynamicReductionFunctions.DynamicReductionFunction == null ||
                    Model.HeuristicConfig.DynamicReductionFunctions.DynamicReductionFunction.Length == 0)
                {
                    Model.HeuristicConfig.AddOne(null);
                    SetHeuristics(this.Model.HeuristicConfig);
                    this.HeuristicCount = 1;
                    OnNotifyPropertyChanged(() => HeuristicCount);
                    OnNotifyPropertyChanged(() => HeuristicConfig);
                }
            }
            else
            {
                if (Model.HeuristicConfig.DynamicReductionFunctions.DynamicReductionFunction != null)
                {
                    // Turning the flag off resets the model's functions through InitNew(0) and
                    // rebuilds the slots from the result. Old slots stay in the array but are no
                    // longer visited once the count reads 0.
                    Model.HeuristicConfig.InitNew(0);
                    SetHeuristics(this.Model.HeuristicConfig);
                    OnNotifyPropertyChanged(() => HeuristicCount);
                    OnNotifyPropertyChanged(() => HeuristicConfig);
                }
            }

        }

        private bool _hasDynamicReductionFunctions;
        public bool HasDynamicReductionFunctions
        {
            get
            {

                return _hasDynamicReductionFunctions;
            }
            set
            {
                // No equality check is made, so every assignment reruns
                // HasDynamicReductionFunctions_Updated and raises the notice, even when the value
                // is unchanged.
                _hasDynamicReductionFunctions = value;
                this.HasDynamicReductionFunctions_Updated();
                this.OnNotifyPropertyChanged("HasDynamicReductionFunctions");
            }
        }
        #endregion properties
    }
}
