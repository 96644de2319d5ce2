using System;
using System.Collections.ObjectModel;

namespace Obrotro.DesktopViewer.Utilities
{
    /// <summary>
    /// A list that raises ListChanged once for every item added or removed; replacing an item
    /// counts as a removal and an addition.
    /// </summary>
    public class ObservableList<T> : Collection<T>
    {
        public event EventHandler<ListChangedEventArgs<T>> ListChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            ListChanged?.Invoke(this, ListChangedEventArgs<T>.AddEvent(item));
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            ListChanged?.Invoke(this, ListChangedEventArgs<T>.RemoveEvent(item));
        }

        protected override void SetItem(int index, T item)
        {
            T old = this[index];
            base.SetItem(index, item);
            ListChanged?.Invoke(this, ListChangedEventArgs<T>.RemoveEvent(old));
            ListChanged?.Invoke(this, ListChangedEventArgs<T>.AddEvent(item));
        }

        protected override void ClearItems()
        {
            while (Count > 0)
            {
                RemoveItem(Count - 1);
            }
        }
    }
}
