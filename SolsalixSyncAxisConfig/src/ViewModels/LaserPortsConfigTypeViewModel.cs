/*
 * Wraps a LaserPortsConfigType for editing, reading and writing its three port assignments
 * straight through to the model. It re-raises each model property change under the same name and
 * supplies a fixed lookup from port value to display label. When no model is passed, it creates
 * one with LaserOn on _0, Laser1 on _1 and Laser2 on _2.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Solsalix.SyncAxisConfig.Model.Entities;
using Solsalix.SyncAxisConfig.Mvvm;
using System.ComponentModel.DataAnnotations;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class LaserPortsConfigTypeViewModel : ObservableEntity
    {
        #region fields

        private LaserPortsConfigType model;

        /// <summary>
        /// Read-only, so callers of LasterPortTypes cannot add or remove labels. It holds four
        /// entries, one of which (_3) is not used by the default model built in the constructor.
        /// </summary>
        private readonly ReadOnlyDictionary<LaserPortType, string> lasterPortTypes = new ReadOnlyDictionary<LaserPortType, string>(new Dictionary<LaserPortType, string>()
        {
            {LaserPortType._0, "LaserOn Signal"},
            {LaserPortType._1, "Laser1 Signal"},
            {LaserPortType._2, "Laser2 Signal"},
            {LaserPortType._3, "FirstPulseKillerSignal Signal"},
        });

        #endregion fields

        #region properties

        /// <summary>
        /// Returns the read-only dictionary itself, typed as IDictionary, so any write through this
        /// property throws NotSupportedException.
        /// </summary>
        public IDictionary<LaserPortType, string> LasterPortTypes
        {
            get
            {
                return this.lasterPortTypes;
            }
        }

        #endregion properties


        #region ctor

        public LaserPortsConfigTypeViewModel(LaserPortsConfigType model, string objectPath, int hierarchyLevel)
            : base(objectPath, hierarchyLevel)
        {
            this.model = model ?? new LaserPortsConfigType()
            {
                Laser1 = LaserPortType._1,
                Laser2 = LaserPortType._2,
                LaserOn = LaserPortType._0
            };

            // After this, a change raised by the model reaches this view model's listeners with
            // the same property name, so bindings to LaserOn, Laser1 and Laser2 refresh.
            this.model.PropertyChanged += (x, e) => OnNotifyPropertyChanged(e.PropertyName);
        }

        #endregion ctor


        #region proxies


        public LaserPortsConfigType Model
        {
            get { return this.model; }
        }

        /// <summary>
        /// The Range attribute takes effect through Validate, and only the LaserOn setter calls it;
        /// Laser1 and Laser2 are written without validation.
        /// </summary>
        [Range(0, Int32.MaxValue)]
        public LaserPortType LaserOn
        {
            get 
            {
                return this.model.LaserOn;
            }

            set
            {
                // The model is written before validation runs, so a value that fails the range
                // check is still stored.
                this.model.LaserOn = value;
                this.Validate(() => LaserOn);
            }
        }
        
        public LaserPortType Laser1
        {
            get
            {
                return this.model.Laser1;
            }

            set
            {
                this.model.Laser1 = value;
            }
        }

        public LaserPortType Laser2
        {
            get
            {
                return this.model.Laser2;
            }

            set
            {
                this.model.Laser2 = value;
            }
        }
        #endregion proxies
    }
}
