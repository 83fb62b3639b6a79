/*
 * Supplies a read-only list that loads items from a provider only when they are read. The count is
 * fetched on its first read, and items are fetched in pages of 100 as their indexes are read. Both
 * are cached until Refresh drops them and raises Reset. Every member that would change the list
 * throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Utilities.DataVirtualization
{
    /// <summary>
    /// Gives a virtualizing list its item count and its pages of items.
    /// </summary>
    public interface IItemsProvider<T>
    {
        /// <summary>
        /// Called on the first read of Count after creation or Refresh; the result is cached.
        /// </summary>
        int FetchCount();

        /// <summary>
        /// The collection asks for whole pages, so startIndex is a multiple of 100 and count is
        /// 100, even for the last page; a shorter list is accepted.
        /// </summary>
        IList<T> FetchRange(int startIndex, int count);
    }

    /// <summary>
    /// A read-only list for a virtualizing items control: it asks its provider for the count and
    /// for the pages of items that are read, and keeps them until <see cref="Refresh"/>.
    /// </summary>
    public class VirtualizingCollection<T> : IList<T>, IList, INotifyCollectionChanged
    {
        private const int PageSize = 100;
        private readonly Dictionary<int, IList<T>> _pages = new Dictionary<int, IList<T>>();
        /// <summary>
        /// -1 means the count has not been fetched yet.
        /// </summary>
        private int _count = -1;

        public VirtualizingCollection(IItemsProvider<T> itemsProvider)
        {
            ItemsProvider = itemsProvider;
        }

        /// <summary>
        /// The empty handler lets Refresh raise the event without a null check.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged = (s, a) => { };

        public IItemsProvider<T> ItemsProvider { get; private set; }

        public int Count
        {
            get
            {
                if (_count < 0)
                    _count = ItemsProvider.FetchCount();
                return _count;
            }
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException("index");
                // Index 250 lies on page 2 (250 / 100), fetched as items 200 onward; its slot in
                // that page is 250 % 100 = 50.
                int page = index / PageSize;
                IList<T> items;
                if (!_pages.TryGetValue(page, out items))
                    _pages[page] = items = ItemsProvider.FetchRange(page * PageSize, PageSize);
                // A slot past the end of a short page reads as default(T) instead of throwing.
                return index % PageSize < items.Count ? items[index % PageSize] : default(T);
            }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Drops the count and the pages, so they are asked for again.
        /// </summary>
        public void Refresh()
        {
            _count = -1;
            _pages.Clear();
            // Reset makes bound controls read Count and items again, which refetches them on
            // demand.
            CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int IndexOf(T item)
        {
            // Uses object.Equals and loads pages in order until a match, so an item that is absent
            // loads every page.
            for (int i = 0; i < Count; i++)
                if (Equals(this[i], item))
                    return i;
            return -1;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            for (int i = 0; i < Count; i++)
                array[arrayIndex + i] = this[i];
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public void Add(T item) { throw new NotSupportedException(); }
        public void Insert(int index, T item) { throw new NotSupportedException(); }
        public bool Remove(T item) { throw new NotSupportedException(); }
        public void RemoveAt(int index) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        int IList.Add(object value) { throw new NotSupportedException(); }
        /// <summary>
        /// A value that is not a T, including null, gives false here and -1 from IndexOf.
        /// </summary>
        bool IList.Contains(object value) { return value is T && Contains((T)value); }
        int IList.IndexOf(object value) { return value is T ? IndexOf((T)value) : -1; }
        void IList.Insert(int index, object value) { throw new NotSupportedException(); }
        void IList.Remove(object value) { throw new NotSupportedException(); }
        bool IList.IsFixedSize { get { return false; } }
        void ICollection.CopyTo(Array array, int index) { CopyTo((T[])array, index); }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return this; } }
    }
}
