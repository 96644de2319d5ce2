/*
 * Event data for a list change that records whether items were added or removed. Each static
 * factory wraps its one item in a new single-element list, and the private constructor leaves the
 * factories as the only way to create an instance.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.DesktopViewer.Utilities
{
    public enum ListChangedEventAction
    {
        Added,
        Removed
    }

    public class ListChangedEventArgs<T> : EventArgs
    {
        private ListChangedEventArgs(ListChangedEventAction action, IList<T> items)
        {
            this.ChangedItems = items;
            this.Action = action;
        }

        public ListChangedEventAction Action { get; private set; }

        public IList<T> ChangedItems { get; private set; }

        public static ListChangedEventArgs<T> AddEvent(T item)
        {
            IList<T> itemList = new List<T> { item };
            return new ListChangedEventArgs<T>(ListChangedEventAction.Added, itemList);
        }

        public static ListChangedEventArgs<T> RemoveEvent(T item)
        {
            IList<T> itemList = new List<T> { item };
            return new ListChangedEventArgs<T>(ListChangedEventAction.Removed, itemList);
        }
    }
}
