/*
 * Acts as the hierarchy-root (level 0) view model for a MarkConfigType. It owns a laser switch
 * child view model and three velocity children: jump, mark and minimal mark speed. The constructor
 * makes sure the model has a LaserSwitchConfig and wraps it. It then creates the velocity children
 * through their getters and subscribes to them, so any velocity change copies all three velocity
 * models back into the model. UpdateModel pushes the laser switch child first and then the
 * velocities.
 */
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System.ComponentModel;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class MarkConfigTypeViewModel : ObservableEntity
    {
        #region fields

        private MarkConfigType model;

        /// <summary>
        /// Built once in the constructor rather than lazily, and exposed through LaserSwitchConfig.
        /// </summary>
        private LaserSwitchConfigTypeViewModel laserSitchConfig;

        private VelocityViewModel jumpSpeed;
        private VelocityViewModel markSpeed;
        private ZeroVelocityViewModel minimalMarkSpeed;

        #endregion fields


        #region ctor

        public MarkConfigTypeViewModel(MarkConfigType model, string objectPath)
            : base(objectPath, 0)
        {
            // A missing model is replaced by MarkConfigType.CreateNew rather than the plain
            // constructor.
            this.model = model ?? MarkConfigType.CreateNew();

            // Without this, the child view model would create its own LaserSwitchConfigType, and
            // this.model would never reference it, so edits to the child would not reach this
            // model.
            if (this.model.LaserSwitchConfig == null)
            {
                this.model.LaserSwitchConfig = new LaserSwitchConfigType();
            }

            this.laserSitchConfig = new LaserSwitchConfigTypeViewModel(this.model.LaserSwitchConfig, CreateObjectPath("LaserSwitchConfig"), this.hierarchyLevel + 1);
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);

            // Reading each getter creates its child here, before UpdateVelocities first runs and
            // before any subscription matters.
            this.JumpSpeed.PropertyChanged += new PropertyChangedEventHandler(OnVelocitiesChanged);
            this.MarkSpeed.PropertyChanged += new PropertyChangedEventHandler(OnVelocitiesChanged);
            this.MinimalMarkSpeed.PropertyChanged += new PropertyChangedEventHandler(OnVelocitiesChanged);
            UpdateVelocities();
        }

        /// <summary>
        /// Any property change on any velocity child re-syncs all three velocities, not only the
        /// sender.
        /// </summary>
        void OnVelocitiesChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateVelocities();
        }

        /// <summary>
        /// For each velocity, the child is asked to update its own model, and then that model is
        /// stored in the matching field; a field with no child is set to null.
        /// </summary>
        private void UpdateVelocities()
        {
            if (this.jumpSpeed != null)
            {
                this.jumpSpeed.UpdateModel();
                model.JumpSpeed = this.jumpSpeed.Model;
            }
            else
            {
                model.JumpSpeed = null;
            }

            if (this.markSpeed != null)
            {
                this.markSpeed.UpdateModel();
                model.MarkSpeed = this.markSpeed.Model;
            }
            else
            {
                model.MarkSpeed = null;
            }

            if (this.minimalMarkSpeed != null)
            {
                this.minimalMarkSpeed.UpdateModel();
                model.MinimalMarkSpeed = this.minimalMarkSpeed.Model;
            }
            else
            {
                model.MinimalMarkSpeed = null;
            }
        }

        public override void UpdateModel()
        {
            base.UpdateModel();
            // The laser switch child writes its timing models into the shared LaserSwitchConfig
            // object before the velocities are refreshed.
            this.laserSitchConfig.UpdateModel();

            UpdateVelocities();
        }


        #endregion ctor

        #region proxies

        public MarkConfigType Model
        {
            get { return this.model; }
        }

        public LaserSwitchConfigTypeViewModel LaserSwitchConfig
        {
            get { return this.laserSitchConfig; }
        }

        public VelocityViewModel JumpSpeed
        {
            get
            {
                if (this.jumpSpeed == null)
                {
                    this.jumpSpeed = new VelocityViewModel(model.JumpSpeed, this.hierarchyLevel + 1);
                }

                return this.jumpSpeed;
            }
        }

        public VelocityViewModel MarkSpeed
        {
            get
            {
                if (this.markSpeed == null)
                {
                    this.markSpeed = new VelocityViewModel(model.MarkSpeed, this.hierarchyLevel + 1);
                }

                return this.markSpeed;
            }
        }

        public ZeroVelocityViewModel MinimalMarkSpeed
        {
            get
            {
                if (this.minimalMarkSpeed == null)
                {
                    // Unlike jump and mark speed, which use VelocityViewModel, the minimal mark
                    // speed uses ZeroVelocityViewModel.
                    this.minimalMarkSpeed = new ZeroVelocityViewModel(model.MinimalMarkSpeed, this.hierarchyLevel + 1);
                }

                return this.minimalMarkSpeed;
            }
        }

        #endregion proxies
    }
}
