/*
 * Wraps a private List<T> and keeps null out of it on the add paths. The indexer setters, Add,
 * Insert, AddRange and the non-generic IList Add and Insert each test the value and throw
 * ArgumentNullException on null. After storing a value they call the ItemAdded hook, which
 * subclasses override. Reads, searches, removal and Clear pass straight to the inner list and
 * raise no hook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.WinForms.Utilities.Shared
{
    /// <summary>
    /// The debugger shows the inner list's contents in place of this wrapper.
    /// </summary>
    [DebuggerDisplay("{myInnerList}")]
    public abstract class NonNullCollection<T> : IList<T>, IReadOnlyList<T>, IList where T : class
    {
        private readonly List<T> myInnerList;

        public NonNullCollection()
        {
            myInnerList = new List<T>();
        }

        public NonNullCollection(IEnumerable<T> items)
        {
            myInnerList = new List<T>(items);
        }

        public T this[int index]
        {
            get => myInnerList[index];
            set
            {
                // The right side is evaluated before the slot is written, so a null throws and
                // leaves the old element in place; the element being replaced gets no
                // notification.
                myInnerList[index] = value ?? ThrowArgumentNullException(nameof(value));
                ItemAdded(value);
            }
        }

        public int Count => myInnerList.Count;

        public bool IsReadOnly => false;

        public void Add(T item)
        {
            myInnerList.Add(item ?? ThrowArgumentNullException(nameof(item)));
            ItemAdded(item);
        }

        /// <summary>
        /// Clearing raises no hook; only additions reach ItemAdded.
        /// </summary>
        public void Clear()
        {
            myInnerList.Clear();
        }

        public bool Contains(T item)
        {
            return myInnerList.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            myInnerList.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return myInnerList.GetEnumerator();
        }

        public int IndexOf(T item)
        {
            return myInnerList.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            myInnerList.Insert(index, item ?? ThrowArgumentNullException(nameof(item)));
            ItemAdded(item);
        }

        public bool Remove(T item)
        {
            return myInnerList.Remove(item);
        }

        public void RemoveAt(int index)
        {
            myInnerList.RemoveAt(index);
        }

        #region IEnumerable members.

        IEnumerator IEnumerable.GetEnumerator()
        {
            return myInnerList.GetEnumerator();
        }

        #endregion

        public void AddRange(IEnumerable<T> items)
        {
            // Items are stored and announced one at a time, so for input a, null, b the call adds
            // a and hooks it, then throws, and b is never reached.
            foreach (var item in items)
            {
                myInnerList.Add(item ?? ThrowArgumentNullException(nameof(item)));
                ItemAdded(item);
            }
        }

        #region IList members.

        int IList.Add(object? value)
        {
            // The as-cast turns both null and any object that is not a T into null, so either one
            // ends in ArgumentNullException.
            var item = (value as T) ?? ThrowArgumentNullException(nameof(value));
            // Returns the inner list's IList.Add result, the index where the item was stored.
            var result = ((IList)myInnerList).Add(item);
            ItemAdded(item);
            return result;
        }

        bool IList.Contains(object? value)
        {
            return ((IList)myInnerList).Contains(value);
        }

        int IList.IndexOf(object? value)
        {
            return ((IList)myInnerList).IndexOf(value);
        }

        void IList.Insert(int index, object? value)
        {
            var item = (value as T) ?? ThrowArgumentNullException(nameof(value));
            ((IList)myInnerList).Insert(index, item);
            ItemAdded(item);
        }

        void IList.Remove(object? value)
        {
            ((IList)myInnerList).Remove(value);
        }

        object? IList.this[int index]
        {
            get => myInnerList[index];
            set
            {
                var item = (value as T) ?? ThrowArgumentNullException(nameof(value));
                myInnerList[index] = item;
                ItemAdded(item);
            }
        }

        #endregion

        #region ICollection members.

        void ICollection.CopyTo(Array? array, int index)
        {
            ((ICollection)myInnerList).CopyTo(array!, index);
        }

        #endregion

        bool IList.IsFixedSize => false;
        object ICollection.SyncRoot => ((ICollection)myInnerList).SyncRoot;
        bool ICollection.IsSynchronized => ((ICollection)myInnerList).IsSynchronized;

        /// <summary>
        /// Runs after the item is already stored, so an override sees it in the list, and a throw
        /// here leaves the item added.
        /// </summary>
        protected virtual void ItemAdded(T item) { /* nothing */ }

        /// <summary>
        /// Declared to return T even though it always throws, so it can stand on the right of ?? in
        /// expressions of type T.
        /// </summary>
        private static T ThrowArgumentNullException(string name) => throw new ArgumentNullException(name);
    }
}
