/*
 * Holds a named list of items for grouped display: enumeration reads the list, and only this
 * class's Add raises a change notification.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace DalsaBex
{
    public class Group<T> : IEnumerable<T>, INotifyCollectionChanged
    {
        public Group(string name, IEnumerable<T> items)
        {
            KeyName = name;
            // A null sequence becomes empty, so Items is set and HasItems is false.
            if (items == null)
                items = new T[]{};
            Items = new List<T>(items);
        }

        public string KeyName { get; set; }

        public IList<T> Items { get; set; }
        public bool HasItems { get { return Items.Count > 0; } }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public void Add(T item)
        {
            Items.Add(item);
            // The index passed is Count-1, e.g. 2 for a third item; edits made straight on Items
            // raise nothing.
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, Items.Count-1));
        }
    }
}
