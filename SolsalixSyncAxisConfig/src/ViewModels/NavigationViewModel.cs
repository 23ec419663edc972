/*
 * Presents the configuration as a fixed list of navigation entries, each tied to the root
 * configuration view model and a section view-model type, and tracks which entry is selected. The
 * entry list and the selection are both created lazily on first read, so the default selection is
 * the first entry built. Root property changes are matched by reflection to the selected entry's
 * property type, so the displayed item refreshes when its section is replaced on the root. The
 * subscription to the root's PropertyChanged event lasts until Dispose is called.
 */
using Solsalix.SyncAxisConfig.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Solsalix.SyncAxisConfig.ViewModels
{
    public class NavigationViewModel : NotifyPropertyChangedEntity
    {
        /// <summary>
        /// Cached once so each root notification can resolve the changed property by name without
        /// calling GetType again.
        /// </summary>
        private readonly Type rootType;
        private ConfigurationViewModel root;

        private ReadOnlyCollection<NavigationItem> items;
        private NavigationItem current;

        /// <summary>
        /// Hooks the root's PropertyChanged event, so the root keeps this instance reachable until
        /// Dispose removes the handler.
        /// </summary>
        public NavigationViewModel(ConfigurationViewModel root)
        {
            this.root = root;
            rootType = root.GetType();
            root.PropertyChanged += OnRootPropertyChanged;
        }

        public void Dispose()
        {
            root.PropertyChanged -= OnRootPropertyChanged;
        }

        /// <summary>
        /// A null or unresolvable property name counts as "anything may have changed". Otherwise
        /// only a property whose type equals the selected entry's PropertyType triggers a refresh.
        /// For example, a change to a property typed LaserConfigTypeViewModel refreshes only while
        /// the laser entry is selected.
        /// </summary>
        private void OnRootPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var property = e.PropertyName == null ? null
                : rootType.GetProperty(e.PropertyName);
            if (property == null || property.PropertyType == Current?.PropertyType)
            {
                Current.RaiseItemChanged();
                OnNotifyPropertyChanged(() => Item);
            }
        }

        #region Properties

        /// <summary>
        /// Built on first read and kept for the instance's lifetime. Current and Item are announced
        /// right after, because before this read Current had nothing to default to.
        /// </summary>
        public IEnumerable<NavigationItem> Items
        {
            get
            {
                if (items == null)
                {
                    items = new ReadOnlyCollection<NavigationItem>(CreateItems());
                    OnNotifyPropertyChanged(() => Current);
                    OnNotifyPropertyChanged(() => Item);
                }
                return items;
            }
        }

        public ObservableEntity Item
        {
            get { return Current?.Item; }
        }

        /// <summary>
        /// A null selection falls back to the first entry, which also forces the list to be built.
        /// The setter compares by reference, so assigning the already selected entry raises
        /// nothing.
        /// </summary>
        public NavigationItem Current
        {
            get
            {
                if (current == null)
                {
                    current = Items.FirstOrDefault();
                }
                return current;
            }
            set
            {
                if (!ReferenceEquals(current, value))
                {
                    current = value;
                    OnNotifyPropertyChanged(() => Current);
                    OnNotifyPropertyChanged(() => Item);
                    current?.RaiseItemChanged();
                }
            }
        }

        /// <summary>
        /// The order of this list sets both the display order and the default selection, which is
        /// the first entry, "General Configuration".
        /// </summary>
        private List<NavigationItem> CreateItems()
        {
            return new List<NavigationItem>()
            {
                new NavigationItem(
                    this.root,
                    typeof(GeneralConfigTypeViewModel),
                    "General Configuration"),
                new NavigationItem(
                    root,
                    typeof(RTCConfigTypeViewModel),
                    "RTC Configuration"),
                new NavigationItem(
                    root,
                    typeof(ScanDeviceConfigTypeViewModel),
                    "Scan Device Configuration"),
                new NavigationItem(
                    root,
                    typeof(LaserConfigTypeViewModel),
                    "Laser Configuration"),
                new NavigationItem(
                    root,
                    typeof(IOInitialisationConfigTypeViewModel),
                    "IO Configuration"),
                new NavigationItem(
                    root,
                    typeof(TrajectoryConfigTypeViewModel),
                    "Trajectory Configuration"),
                new NavigationItem(
                    root,
                    typeof(StageConfigTypeViewModel),
                    "Stage Configuration"),
                new NavigationItem(
                    root,
                    typeof(MotionDecompositionConfigTypeViewModel),
                    "Motion Decomposition")
            };
        }

        #endregion
    }
}
