/*
 * Turns each item's property change into one ItemChanged event carrying that item, for items that
 * implement INotifyPropertyChanged. OnCollectionChanged attaches and detaches handlers as items
 * come and go, and ClearItems detaches before clearing.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Solsalix.SyncAxisConfig.Mvvm
{
    /// <summary>
    /// Collection that also reports the property changes of its items through ItemChanged.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollectionAddRange<T>
    {
        public class ItemChangedEventArgs : EventArgs
        {
            public ItemChangedEventArgs(T item)
            {
                Item = item;
            }

            public T Item { get; private set; }
        }

        public event EventHandler<ItemChangedEventArgs> ItemChanged;

        /// <summary>
        /// The Reset raised by clearing lists no old items, so without this loop the removed items
        /// would still raise ItemChanged.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (T item in this)
            {
                Detach(item);
            }
            base.ClearItems();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // A Reset lists no items, so every current item is attached; after Clear the
            // collection is empty and nothing is attached.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // after AddRange (or Clear, which detached before)
                foreach (T item in this)
                {
                    Attach(item);
                }
            }
            else
            {
                // For Replace and Move both lists are filled, so a moved item is detached and then
                // attached again.
                if (e.OldItems != null)
                {
                    foreach (T item in e.OldItems)
                    {
                        Detach(item);
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (T item in e.NewItems)
                    {
                        Attach(item);
                    }
                }
            }
            base.OnCollectionChanged(e);
        }

        private void Attach(T item)
        {
            var notifier = item as INotifyPropertyChanged;
            if (notifier != null)
            {
                // removed first, so an item is never attached twice
                notifier.PropertyChanged -= Item_PropertyChanged;
                notifier.PropertyChanged += Item_PropertyChanged;
            }
        }

        private void Detach(T item)
        {
            var notifier = item as INotifyPropertyChanged;
            if (notifier != null)
            {
                notifier.PropertyChanged -= Item_PropertyChanged;
            }
        }

        /// <summary>
        /// The property name is not passed on; handlers get only the changed item.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ItemChanged != null)
            {
                ItemChanged(this, new ItemChangedEventArgs((T)sender));
            }
        }
    }
}
