/*
 * Appends one item to an array and returns the result, or returns a new one-element array when the
 * source is null.
 */
using System;

namespace VALNOTEC.BELROTIX
{
    public static class ArrayUtils
    {
        public static T[] Add<T>(T[] source, T newItem)
        {
            if (source == null)
            {
                return new[] { newItem };
            }

            // Array.Resize allocates a longer copy, so the caller's original array keeps its old
            // length and only the returned array holds the new item.
            Array.Resize(ref source, source.Length + 1);

            source[source.Length - 1] = newItem;

            return source;
        }
    }
}
