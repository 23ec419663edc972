/*
 * Edits a rectangle as three RangeType child editors for the X, Y and Z directions, with Z
 * optional. The constructor guarantees that X and Y exist on the model. Z is edited on a detached
 * range when the model has none. UpdateModel, Validate, GetError and IsValid each combine this
 * object's own state with its children's, and include Z only while ZDirectionSpecified is true.
 */
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System.Text;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class RectangleTypeViewModel : ObservableEntity
    {
        private RectangleType model;

        public RectangleTypeViewModel(RectangleType model, int hierarchyLevel)
            : base(hierarchyLevel)
        {
            this.model = model ?? new RectangleType();

            // Missing X or Y ranges are created on the supplied model itself, so the child editors
            // always wrap the model's own instances.
            if (this.model.XDirection == null)
            {
                this.model.XDirection = new RangeType();
            }
            if (this.model.YDirection == null)
            {
                this.model.YDirection = new RangeType();
            }

            this.xAxes = new RangeTypeViewModel(this.model.XDirection, hierarchyLevel + 1);
            this.yAxes = new RangeTypeViewModel(this.model.YDirection, hierarchyLevel + 1);
            // A missing Z direction gets a detached empty range, and the flag records whether Z
            // was present. Z edits are then kept even while Z is switched off.
            this.zAxes = new RangeTypeViewModel(this.model.ZDirection ?? new RangeType(), hierarchyLevel + 1);
            this.zDirectionSpecified = this.model.ZDirection != null;

            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Children flush first, then their models are reattached. Turning Z off drops it from the
        /// model, but zAxes keeps its values for when Z is turned back on.
        /// </summary>
        public override void UpdateModel()
        {
            base.UpdateModel();
            xAxes.UpdateModel();
            yAxes.UpdateModel();
            zAxes.UpdateModel();
            model.XDirection = xAxes.Model;
            model.YDirection = yAxes.Model;
            model.ZDirection = ZDirectionSpecified ? zAxes.Model : null;
        }

        public override void Validate()
        {
            xAxes.Validate();
            yAxes.Validate();
            if (zDirectionSpecified)
            {
                zAxes.Validate();
            }
            base.Validate();
        }

        /// <summary>
        /// This object's own errors come first, followed by each direction's errors under its
        /// label. Z errors are left out while Z is off.
        /// </summary>
        public override string GetError()
        {
            var sb = new StringBuilder();
            sb.Append(MakeErrorString());
            sb.Append(MakeErrorString("X Direction", xAxes.GetError()));
            sb.Append(MakeErrorString("Y Direction", yAxes.GetError()));
            if (ZDirectionSpecified)
            {
                sb.Append(MakeErrorString("Z Direction", zAxes.GetError()));
            }
            return sb.ToString();
        }

        public override bool IsValid()
        {
            return base.IsValid() && xAxes.IsValid() && yAxes.IsValid() && (!ZDirectionSpecified || zAxes.IsValid());
        }

        #region XYDirection

        #region Properties

        public RectangleType Model
        {
            get { return model; }
        }

        private RangeTypeViewModel xAxes;
        public RangeTypeViewModel XDirection
        {
            get { return xAxes; }
        }

        public string XDirectionToolTip { get { return "X-Axis in mm"; } }

        private RangeTypeViewModel yAxes;
        public RangeTypeViewModel YDirection
        {
            get { return yAxes; }
        }

        public string YDirectionToolTip { get { return "Y-Axis in mm"; } }

        private bool zDirectionSpecified;
        public bool ZDirectionSpecified
        {
            get { return zDirectionSpecified; }
            // Calls UpdateModel immediately, so toggling adds or removes the Z range on the model
            // without any other step.
            set
            {
                if (value != zDirectionSpecified)
                {
                    zDirectionSpecified = value;
                    OnNotifyPropertyChanged(() => ZDirectionSpecified);
                    UpdateModel();
                }
            }
        }

        private RangeTypeViewModel zAxes;

        public RangeTypeViewModel ZDirection
        {
            get { return zAxes; }
        }

        public string ZDirectionToolTip { get { return "Z-Axis in mm"; } }

        #endregion

        #endregion
    }
}
