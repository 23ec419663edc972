using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Solsalix.SyncAxisConfig.Mvvm
{
    /// <summary>
    /// ObservableCollection that takes many items at once and announces them with a single Reset.
    /// </summary>
    public class ObservableCollectionAddRange<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> collection)
        {
            CheckReentrancy();
            foreach (T item in collection)
            {
                Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
