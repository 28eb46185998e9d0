// Stand-in for the framework's observable collections in namespace RFC.

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace RFC
{
    /// <summary>A read-only view of an observable list.</summary>
    public partial interface IReadOnlyObservableCollection<T> : IReadOnlyList<T>, INotifyCollectionChanged
    {
    }

    /// <summary>An observable collection that can replace its contents with a single Reset notification.</summary>
    public partial class DelayedObservableCollection<T> : ObservableCollection<T>
    {
        public DelayedObservableCollection()
        {
        }

        public DelayedObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        /// <summary>Clears the collection and adds the items, raising one Reset notification.</summary>
        public void ClearAndAddRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            Items.Clear();
            foreach (T item in items)
            {
                Items.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>Helpers for sequences.</summary>
    public static partial class IEnumerableExtension
    {
        /// <summary>A list of count new instances of T.</summary>
        public static List<T> CreateInstances<T>(int count) where T : new()
        {
            List<T> items = new List<T>(count);
            for (int i = 0; i < count; i++)
            {
                items.Add(new T());
            }
            return items;
        }
    }
}
