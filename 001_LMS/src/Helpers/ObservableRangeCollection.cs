/*
 * Adds a batch of items to a bindable list, raising one change notification for the whole batch
 * instead of one per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace LMS.Helpers
{
    /// <summary>
    /// An ObservableCollection that adds many items with a single change notification.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> collection)
        {
            // Throws if called from inside a collection-changed handler while the collection is
            // being changed.
            CheckReentrancy();
            foreach (var item in collection)
            {
                Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // Reset tells bound lists to reload everything, because the event does not list the
            // added items.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
