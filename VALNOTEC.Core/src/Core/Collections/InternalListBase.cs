/*
 * Provides a base for lists whose contents live in a DequeBuffer and are changed only through
 * protected methods of derived classes, while outside callers see a read-only list. Each protected
 * mutator that changes the contents increments a shared change stamp. The nested Enumerator
 * records that stamp when it is created and compares it on every MoveNext and Reset, so
 * enumeration fails once the list has been modified. The explicit IList and ICollection members
 * report read-only and throw NotSupportedException for every write.
 */
namespace VALNOTEC.Core.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;

    [DebuggerDisplay("Count = {Count}")]    
    public abstract class InternalListBase<T> 
        : ICountedEnumerable<T>, IList<T>, IReadOnlyList<T>
    {
        /// <summary>
        /// Holds the elements; every read and every protected write in this class goes through it.
        /// </summary>
        protected DequeBuffer<T> items;
        /// <summary>
        /// Counter that enumerators compare against; it is changed only by InvalidateEnumerators.
        /// </summary>
        protected int changeStamp;

        protected InternalListBase() 
        {
            items = new DequeBuffer<T>();
        }

        protected InternalListBase(int capacity) 
        {
            items = new DequeBuffer<T>(capacity);
        }

        protected InternalListBase(IEnumerable<T> items) 
        {
            this.items = new DequeBuffer<T>(items);
        }

        protected InternalListBase(T[] items, bool takeOwnership) 
        {
            this.items = new DequeBuffer<T>(items, takeOwnership);
        }

        public virtual int Count {
            get {
                return items.Count;
            }
        }

        public virtual T this[int index] {
            get {
                return items[index];
            }
        }        

        public virtual void CopyTo(T[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        protected virtual int IndexOfItem(T item) {
            return items.IndexOf(item);
        }

        protected virtual bool ContainsItem(T item) {
            return items.Contains(item);
        }

        protected void AddItem(T item) {
            items.Add(item);
            InvalidateEnumerators();
        }

        protected void InsertItem(int index, T item) {
            items.Insert(index, item);
            InvalidateEnumerators();
        }

        /// <summary>
        /// Bumps the stamp only when the buffer reports a removal, so removing an absent item
        /// leaves running enumerators valid.
        /// </summary>
        protected bool RemoveItem(T item) {
            if(!items.Remove(item)) {
                return false;
            }
            InvalidateEnumerators();
            return true;
        }

        protected void RemoveItemAt(int index) {
            items.RemoveAt(index);
            InvalidateEnumerators();
        }

        /// <summary>
        /// Returns early on an empty list so that clearing nothing does not invalidate enumerators.
        /// </summary>
        protected void ClearItems() {
            if(items.Count == 0) {
                return;
            }
            items.Clear();
            InvalidateEnumerators();
        }

        /// <summary>
        /// Returns the struct enumerator, so foreach over the concrete type avoids boxing; the
        /// interface versions below box it when they cast.
        /// </summary>
        public virtual Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        protected void InvalidateEnumerators()
        {
            changeStamp++;
        }
        
        int IList<T>.IndexOf(T item)
        {
            return IndexOfItem(item);
        }

        void IList<T>.Insert(int index, T item)
        {
            throw new NotSupportedException();
        }

        void IList<T>.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        T IList<T>.this[int index] {
            get {
                return this[index];
            }
            set {
                throw new NotSupportedException();
            }
        }

        bool ICollection<T>.Contains(T item)
        {
            return ContainsItem(item);
        }
        
        void ICollection<T>.Add(T item)
        {
            throw new NotSupportedException();
        }
        
        void ICollection<T>.Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always reports read-only to callers of the collection interfaces, even though derived
        /// classes can still mutate through the protected methods.
        /// </summary>
        bool ICollection<T>.IsReadOnly {
            get {
                return true;
            }
        }

        bool ICollection<T>.Remove(T item)
        {
            throw new NotSupportedException();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return (IEnumerator<T>)GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)GetEnumerator();
        }

        /// <summary>
        /// Checks for staleness on MoveNext and Reset only; Current returns whatever the inner
        /// enumerator last produced, without checking.
        /// </summary>
        public struct Enumerator : IEnumerator<T>
        {
            private InternalListBase<T> target;
            private int changeStamp;
            private DequeBuffer<T>.Enumerator enumerator;
            
            internal Enumerator(InternalListBase<T> target)
            {
                this.target = target;
                // Snapshot of the list's stamp; any later mutation makes the two differ, and the
                // next MoveNext or Reset throws InvalidOperationException.
                changeStamp = target.changeStamp;
                enumerator = target.items.GetEnumerator();
            }
            
            public void Reset() {
                this.EnsureCanEnumerate();
                enumerator.Reset();
            }
            
            public T Current {
                get {
                    return enumerator.Current;
                }
            }
            
            object IEnumerator.Current {
                get {
                    return Current;
                }
            }

            public bool MoveNext()
            {
                this.EnsureCanEnumerate();
                return enumerator.MoveNext();
            }
            
            public void Dispose()
            {
                enumerator.Dispose();
            }

            private void EnsureCanEnumerate()
            {
                if(changeStamp != target.changeStamp) {
                    throw new InvalidOperationException("Invalid enumerator.");
                }
            }
        }
    }
}
