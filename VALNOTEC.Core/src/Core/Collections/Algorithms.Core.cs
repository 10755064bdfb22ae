/*
 * Generic building blocks behind the Algorithms extension methods: copy and membership test that
 * only enumerate, plus indexer-based linear search, binary search and sorting over IList<T>
 * implementations. Most public entry points come in two forms: a class-constrained one taking the
 * collection by value and a struct-constrained one taking it by ref. Both forward to a single
 * private core that takes it by ref, so a struct enumerable or list is neither copied nor boxed
 * when its interface members are called. The BinarySearch and Sort overloads fill in defaults
 * (whole list, default comparer, identity key mapper) and funnel into BinarySearchByKey and Sort,
 * which validate the range before doing any work.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace VALNOTEC.Core.Collections
{
    partial class Algorithms
    {
        public static class Core
        {
            #region Enumerable algorithms

            // Algorithms that do not depends on List structure of the source.

            #region Copy

            public static void Copy<TEnumerable, T>(TEnumerable source, T[] array, int arrayIndex)
                where TEnumerable : class, IEnumerable<T> =>
                CopyCore(ref source, array, arrayIndex);

            /// <summary>
            /// The struct form takes its argument by ref, so the core works on the caller's own
            /// instance instead of a copy. Because GetEnumerator is called through the generic
            /// constraint, the value is not boxed.
            /// </summary>
            public static void Copy<TEnumerable, T>(ref TEnumerable source, T[] array, int arrayIndex)
                where TEnumerable : struct, IEnumerable<T> =>
                CopyCore(ref source, array, arrayIndex);

            private static void CopyCore<TEnumerable, T>(ref TEnumerable source, T[] array, int arrayIndex)
                where TEnumerable : IEnumerable<T>
            {
                // Items are written one after another starting at arrayIndex, and the array size
                // is not checked up front. If the source is longer than the room left, the array
                // indexer throws after the earlier items have already been written.
                var current = arrayIndex;
                using (var enumerator = source.GetEnumerator())
                    while (enumerator.MoveNext())
                    {
                        var item = enumerator.Current;
                        array[current++] = item;
                    }
            }

            #endregion

            #region Contains

            public static bool Contains<TEnumerable, T>(TEnumerable source, T value)
                where TEnumerable : class, IEnumerable<T> =>
                ContainsCore(ref source, value);

            public static bool Contains<TEnumerable, T>(ref TEnumerable source, T value)
                where TEnumerable : struct, IEnumerable<T> =>
                ContainsCore(ref source, value);

            private static bool ContainsCore<TEnumerable, T>(ref TEnumerable source, T value)
                where TEnumerable : IEnumerable<T>
            {
                // The default comparer uses IEquatable<T> when the type implements it and Equals
                // otherwise. The scan returns true on the first match and stops enumerating there;
                // an empty source gives false.
                var comparer = EqualityComparer<T>.Default;
                using (var enumerator = source.GetEnumerator())
                    while (enumerator.MoveNext())
                    {
                        var item = enumerator.Current;
                        if (comparer.Equals(item, value))
                            return true;
                    }

                return false;
            }

            #endregion

            #endregion

            #region List algorithms

            // Algorithms that depends on List structure of the source, because they need
            // a different algorithm depending on availability of efficient O(1) implementation
            // of indexer.

            #region IndexOf

            public static int IndexOf<TList, T>(TList source, T value)
                where TList : class, IList<T> =>
                IndexOfCore(ref source, value);

            public static int IndexOf<TList, T>(ref TList source, T value)
                where TList : struct, IList<T> =>
                IndexOfCore(ref source, value);

            private static int IndexOfCore<TList, T>(ref TList source, T value)
                where TList : IList<T>
            {
                var comparer = EqualityComparer<T>.Default;
                // Count and the indexer are read on every step, which relies on the list's indexer
                // being cheap. The result is the first matching position, or -1 when nothing
                // matches, including for an empty list.
                for (int i = 0; i < source.Count; i++)
                    if (comparer.Equals(source[i], value))
                        return i;
                return -1;
            }

            #endregion

            #region BinarySearch

            public static bool BinarySearch<TList, TItem>(ref TList list, TItem value, out int index)
                where TList : IList<TItem> =>
                BinarySearch(ref list, 0, list.Count, value, out index);

            public static bool BinarySearch<TList, TItem>(ref TList list, TItem value, IComparer<TItem> comparer, out int index)
                where TList : IList<TItem> =>
                BinarySearch(ref list, 0, list.Count, value, comparer, out index);

            public static bool BinarySearch<TList, TItem>(ref TList list, int start, int count, TItem value, out int index)
                where TList : IList<TItem> =>
                BinarySearch(ref list, start, count, value, Comparer<TItem>.Default, out index);

            /// <summary>
            /// A plain value search reuses the keyed search with an identity mapper, so each
            /// element serves as its own key.
            /// </summary>
            public static bool BinarySearch<TList, TItem>(ref TList list, int start, int count, TItem value, IComparer<TItem> comparer, out int index)
                where TList : IList<TItem> =>
                BinarySearchByKey(ref list, start, count, value, Mappers.ToSelf<TItem>(), comparer, out index);

            public static bool BinarySearchByKey<TList, TItem, TKey>(ref TList list,
                TKey key, IMapper<TItem, TKey> keyExtractor, out int index)
                where TList : IList<TItem> =>
                BinarySearchByKey(ref list, 0, list.Count, key, keyExtractor, out index);

            public static bool BinarySearchByKey<TList, TItem, TKey>(ref TList list,
                TKey key, IMapper<TItem, TKey> keyExtractor, IComparer<TKey> keyComparer, out int index)
                where TList : IList<TItem> =>
                BinarySearchByKey(ref list, 0, list.Count, key, keyExtractor, keyComparer, out index);

            public static bool BinarySearchByKey<TList, TItem, TKey>(ref TList list,
                int start, int count, TKey key, IMapper<TItem, TKey> keyExtractor, out int index)
                where TList : IList<TItem> =>
                BinarySearchByKey(ref list, start, count, key, keyExtractor, Comparer<TKey>.Default, out index);

            public static bool BinarySearchByKey<TList, TItem, TKey>(ref TList list,
                int start, int count, TKey key, IMapper<TItem, TKey> keyExtractor, IComparer<TKey> keyComparer, out int index)
                where TList : IList<TItem>
            {
                // start may equal Count and count may be zero, so an empty range at the end of the
                // list is valid. With count 0, right becomes start - 1, the loop never runs, and
                // the call returns false with index = start.
                if (start < 0 || start > list.Count)
                    throw new ArgumentOutOfRangeException("start");
                if (count < 0 || count > list.Count - start)
                    throw new ArgumentOutOfRangeException("count");

                var left = start;
                var right = left + (count - 1);
                while (left <= right)
                {
                    // The midpoint comes from MathUtils.Median. The loop only needs it to lie
                    // within [left, right], so that every step shrinks the range.
                    var median = MathUtils.Median(left, right);
                    // A negative comparison means the element's key sorts before the searched key,
                    // so a match can only lie to the right. With duplicate keys any matching
                    // position may be returned, not necessarily the first one.
                    var keyValue = keyComparer.Compare(keyExtractor.Map(list[median]), key);
                    if (keyValue == 0)
                    {
                        // hit
                        index = median;
                        return true;
                    }
                    
                    if (keyValue < 0)
                    {
                        // Select right part
                        left = median + 1; // Exclude median
                    }
                    else
                    {
                        // Select left part
                        right = median - 1; // Exclude median
                    }
                }
                // On a miss, left is the insertion point: every element before it has a smaller
                // key and every element from it on has a larger one. For keys 1, 3, 5 and key 4
                // the search ends with left = 2, so inserting at 2 keeps the list sorted.
                index = left;
                return false;
            }

            #endregion

            #region Sort

            public static void Sort<TList, TItem>(ref TList list)
                where TList : IList<TItem> =>
                Sort<TList, TItem>(ref list, 0, list.Count);

            public static void Sort<TList, TItem>(ref TList list, IComparer<TItem> comparer)
                where TList : IList<TItem> =>
                Sort(ref list, 0, list.Count, comparer);

            public static void Sort<TList, TItem>(ref TList list, int start, int count)
                where TList : IList<TItem> =>
                Sort(ref list, start, count, Comparer<TItem>.Default);

            public static void Sort<TList, TItem>(ref TList list, int start, int count, IComparer<TItem> comparer)
                where TList : IList<TItem>
            {
                if (start < 0 || start > list.Count)
                    throw new ArgumentOutOfRangeException("start");
                if (count < 0 || count > list.Count - start)
                    throw new ArgumentOutOfRangeException("count");
                // Ranges of zero or one element are already sorted. QuickSort takes inclusive
                // bounds, hence right = start + count - 1.
                if (count > 1)
                {
                    var right = start + count - 1;
                    QuickSort<TList, TItem>(ref list, start, right, comparer);
                }
            }

            public static void SortByKey<TList, TItem, TKey>(ref TList list, IMapper<TItem, TKey> keyExtractor)
                where TList : IList<TItem> =>
                SortByKey(ref list, 0, list.Count, keyExtractor, Comparer<TKey>.Default);


            public static void SortByKey<TList, TItem, TKey>(ref TList list, IMapper<TItem, TKey> keyExtractor, IComparer<TKey> keyComparer)
                where TList : IList<TItem> =>
                SortByKey(ref list, 0, list.Count, keyExtractor, keyComparer);

            public static void SortByKey<TList, TItem, TKey>(ref TList list, int start, int count, IMapper<TItem, TKey> keyExtractor)
                where TList : IList<TItem> =>
                SortByKey(ref list, start, count, keyExtractor, Comparer<TKey>.Default);

            public static void SortByKey<TList, TItem, TKey>(ref TList list, int start, int count, IMapper<TItem, TKey> keyExtractor, IComparer<TKey> keyComparer)
                where TList : IList<TItem>
            {
                // Keyed sorting reuses the plain sort by wrapping the key comparer and the key
                // mapper into one item comparer.
                Sort(ref list, start, count, new ComparerAdapter<TKey, TItem>(keyComparer, keyExtractor));
            }

            /// <summary>
            /// An in-place, unstable quicksort over the inclusive range [left, right], without
            /// recursion. Pending subranges wait as (left, right) pairs in a fixed 64-slot stack,
            /// which holds 32 ranges. Because the longer part is always pushed and the shorter one
            /// handled next, the number of waiting ranges stays within about log2 of the length.
            /// </summary>
            private static void QuickSort<TList, T>(ref TList list, int left, int right, IComparer<T> comparer)
                where TList : IList<T>
            {
                var stack = new int[64];
                var position = 0;
                while (true)
                {
                    while (left < right)
                    {
                        // With two elements, one compare-and-swap finishes the range.
                        if(left == right - 1)
                        {
                            var l = list[left];
                            var r = list[right];
                            if (comparer.Compare(l, r) > 0)
                            {
                                list[right] = l;
                                list[left] = r;
                            }
                            break;
                        }

                        // Median of three: the first, middle and last values are sorted into x <=
                        // y <= z. Example: 5, 1, 3 becomes x=1, y=5 after the first swap; then y
                        // and z are swapped, giving 1, 3, 5.
                        var median = MathUtils.Median(left, right);
                        T value;
                        {
                            var x = list[left];
                            var y = list[median];
                            var z = list[right];

                            // Sorting
                            if (comparer.Compare(x, y) > 0)
                                Algorithms.Swap(ref x, ref y);
                            // z is smaller than x, and so also smaller than y. Rotating makes the
                            // old z the smallest while the old x and y each move up one place.
                            if (comparer.Compare(x, z) > 0)
                            {
                                var temp = z;
                                z = y;
                                y = x;
                                x = temp;
                            }
                            else if (comparer.Compare(y, z) > 0)
                                Algorithms.Swap(ref y, ref z);

                            // With three elements, writing back the sorted triple completes the
                            // range.
                            if (left == right - 2)
                            {
                                list[left] = x;
                                list[median] = y;
                                list[right] = z;

                                break;
                            }

                            // Assert(right > left and right - left > 2)

                            list[left] = x;
                            // The smallest value goes to the left end, the largest into the middle
                            // slot, and the pivot y is parked at the right end. The left value (<=
                            // pivot) stops the downward j scan and the pivot at the right stops
                            // the upward i scan, so neither scan needs a bounds check.
                            list[median] = z; 

                            value = y;
                            list[right] = y;
                        }

                        // Regrouping

                        int i = left;
                        int j = right;
                        T item;
                        while(true)
                        {
                            // i passes over elements below the pivot and halts at one that is >=
                            // pivot. j then moves down past elements above the pivot. If the scans
                            // have crossed, the partition is complete; otherwise the two misplaced
                            // elements are exchanged.
                            i++;
                            item = list[i];
                            if(comparer.Compare(item, value) >= 0)
                            {
                                do { j--; }
                                while (comparer.Compare(list[j], value) > 0);

                                if (j < i)
                                    break;

                                list[i] = list[j];
                                list[j] = item;
                            }
                        }

                        // Assert(j >= i)
                        list[right] = item; // >= value
                        // The pivot takes the slot where the scans crossed, and the element that
                        // was there (>= pivot) moves to the right end, so the pivot is now in its
                        // final place. What remains to sort is [left, j] and, after the increment,
                        // [i, right].
                        list[i] = value;
                        i++;

                        // The longer subrange is pushed and the loop continues with the shorter
                        // one. A pushed range of zero or one element is simply popped later and
                        // skipped by the inner loop.
                        if (j - left > right - i)
                        {
                            // Left is longer that right
                            stack[position++] = left;
                            stack[position++] = j;
                            left = i;
                        }
                        else
                        {
                            stack[position++] = i;
                            stack[position++] = right;
                            right = j;
                        }
                    }

                    // An empty stack means every subrange is done. Pairs are popped in reverse
                    // push order, right first and then left.
                    if (position == 0)
                        break;

                    // Unwind  
                    right = stack[--position];
                    left = stack[--position];
                }
            }

            #endregion

            #endregion
        }
    }
}
