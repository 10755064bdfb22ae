/*
 * Small helpers for producing sequences: an empty one, a one-element one, and a typed view over a
 * non-generic sequence.
 */
namespace VALNOTEC.Core.Collections
{
    using VALNOTEC.Core;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public static class Iterators
    {
        public static IEnumerable<T> Empty<T>()
        {
            return Array<T>.Empty;
        }

        public static IEnumerable<T> Single<T>(T item)
        {
            yield return item;
        }

        /// <summary>
        /// Returns the source itself when it already implements IEnumerable&lt;T&gt;. Otherwise it
        /// wraps the source in a lazy iterator whose casts throw InvalidCastException only when an
        /// incompatible element is reached.
        /// </summary>
        public static IEnumerable<T> AsType<T>(this IEnumerable source)
        {
            var result = source as IEnumerable<T>;
            if(result == null) {
                result = AsTypeIterator<T>(source);
            }
            return result;
        }

        private static IEnumerable<T> AsTypeIterator<T>(IEnumerable source)
        {
            foreach(object item in source) {        	
        	    yield return (T)item;
            }
        }
    }
}
