/*
 * Wraps a struct enumerator so it can be used where an IEnumerable is expected. GetEnumerator
 * hands back a copy of the stored enumerator, so each enumeration starts from the state captured
 * at construction.
 */
namespace VALNOTEC.Core.Collections
{
    using System.Collections;
    using System.Collections.Generic;
    
    public struct Iterator<TEnumerator, T> : IEnumerable<T>
        where TEnumerator : struct, IEnumerator<T>
    {
        private TEnumerator enumerator;

        public Iterator(TEnumerator enumerator)
        {
            this.enumerator = enumerator;
        }

        public TEnumerator GetEnumerator()
        {
            return enumerator;
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return (IEnumerator<T>)GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)GetEnumerator();
        }
    }
}
