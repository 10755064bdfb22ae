/*
 * Extension methods over enumerables and lists that take shortcuts when the source already knows
 * its size or supports indexing, and otherwise fall back to plain enumeration or System.Linq.
 * ExtractCount is the shared probe: it reports a count from the collection interfaces, or -1 when
 * only enumeration can tell. Count, IsEmpty, ToArray, the single-item checks and the
 * CountedEnumerable wrapper all branch on that probe. List searching and sorting forward to the
 * Core algorithms, while Find, FindIndex and Reverse switch to indexer loops when the source is an
 * IList<T>. DependenceOrder produces a dependencies-first ordering by walking dependency
 * enumerators on an explicit stack, with an optional resolver that breaks cycles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using S = System.Linq.Enumerable;

namespace VALNOTEC.Core.Collections
{
    /// <summary>
    /// Algotirhms over sets
    /// </summary>
    /// <remarks>
    /// Implemented algorithms:
    /// <ul>
    /// <li><strong>Select</strong>: Projects values with conversion</li>
    /// <li><strong>Count</strong>: Iterates whole set</li>
    /// <li><strong>BinarySearch</strong>: Find on sorted list</li>
    /// <li><strong>DependenceOrder</strong>: Orders items after their dependencies</li>
    /// </ul>
    /// </remarks>
    public static partial class Algorithms
    {
        #region Impl

        /// <summary>
        /// Wraps a source so that its count is computed at most once. A count exposed by the
        /// collection interfaces is taken at construction. Otherwise the field stays negative until
        /// Count enumerates the source, or until a complete enumeration through GetEnumerator
        /// records the count.
        /// </summary>
        private sealed class CountedEnumerable<T> : ICountedEnumerable<T>
        {
            private IEnumerable<T> source;
            private int count;
            
            public CountedEnumerable(IEnumerable<T> source)
            {
                this.source = source;
                this.count = source.ExtractCount();
            }

            #region ICountedEnumerable<T> Members

            public int Count
            {
                get
                {
                    // An unknown count costs one full pass over the source, and the result is then
                    // cached.
                    if (count < 0)
                        count = source.Count();
                    return count;
                }
            }

            public IEnumerator<T> GetEnumerator()
            {
                // While the count is unknown, each enumeration counts items as it goes, so a
                // caller that iterates to the end first gets Count afterwards without a second
                // pass.
                if (count < 0)
                    return GetCountingEnumerator();
                return source.GetEnumerator();
            }

            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion

            private IEnumerator<T> GetCountingEnumerator()
            {
                var count = 0;
                foreach (var item in source)
                {
                    yield return item;
                    count++;
                }
                // This line is reached only when the caller enumerated to the end, so an abandoned
                // enumeration leaves the count unknown. The check keeps a value that Count has
                // already stored.
                if (this.count < 0)
                    this.count = count;
            }
        }

        #endregion

        #region Extensions

        #region Collections

        /// <summary>
        /// These identity methods return the same reference and change only its static type, which
        /// decides which overloads bind at the call site.
        /// </summary>
        public static ICollection<T> AsCollection<T>(this ICollection<T> source) =>
            source;

        public static IList<T> AsList<T>(this IList<T> source) =>
            source;

        public static IReadOnlyCollection<T> AsReadOnlyCollection<T>(this IReadOnlyCollection<T> source) =>
            source;

        public static IReadOnlyList<T> AsReadOnlyList<T>(this IReadOnlyList<T> source) =>
            source;

        /// <summary>
        /// Uses the known count when there is one and otherwise counts by enumerating everything. A
        /// null source gives 0, via ExtractCount.
        /// </summary>
        public static int Count(this IEnumerable source)
        {
            var result = ExtractCount(source);
            if (result < 0)
            {
                result = 0;
                foreach(var item in source)
                    result++;
            }
            return result;
        }

        public static int Count<T>(this IEnumerable<T> source)
        {
            var result = ExtractCount(source);
            if (result < 0)
            {
                result = 0;
                foreach (var item in source)
                    result++;
            }
            return result;
        }

        /// <summary>
        /// Finds a count without enumerating: 0 for null, the Count of an ICountProvider or
        /// ICollection, and -1 when only enumeration can tell. Callers treat any negative value as
        /// unknown.
        /// </summary>
        public static int ExtractCount(this IEnumerable source)
        {
            if (source == null)
                return 0;
            var src1 = source as ICountProvider;
            if (src1 != null)
                return src1.Count;
            var src2 = source as ICollection;
            if (src2 != null)
                return src2.Count;
            return -1;
        }

        /// <summary>
        /// Checks the generic read-only and mutable collection interfaces first, then falls back to
        /// the non-generic checks, which is how a null source also ends up as 0.
        /// </summary>
        public static int ExtractCount<T>(this IEnumerable<T> source)
        {
            var src1 = source as IReadOnlyCollection<T>;
            if (src1 != null)
                return src1.Count;
            var src2 = source as ICollection<T>;
            if (src2 != null)
                return src2.Count;
            return ExtractCount((IEnumerable)source);
        }

        /// <summary>
        /// With no known count it asks for just one element. The non-generic IEnumerator is not
        /// IDisposable, so the enumerator is disposed by hand when it supports disposal.
        /// </summary>
        public static bool IsEmpty(this IEnumerable source)
        {
            var cnt = ExtractCount(source);
            if (cnt >= 0)
                return cnt == 0;
            
            var enm = source.GetEnumerator();
            try { return !enm.MoveNext(); }
            finally
            {
                if (enm is IDisposable disposable)
                    disposable.Dispose();
            }
        }

        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            var cnt = ExtractCount(source);
            if (cnt >= 0)
                return cnt == 0;

            using(var enm = source.GetEnumerator())
                return !enm.MoveNext();
        }

        #endregion

        #region List

        /// <summary>
        /// This overload covers start to the end of the list, passing Count as the end, the same
        /// third argument the two-bound overload passes.
        /// </summary>
        public static ListRange<T> Range<T>(this IList<T> list, int start) =>
            new ListRange<T>(list, start, list.Count);

        public static ListRange<T> Range<T>(this IList<T> list, int start, int end) =>
            new ListRange<T>(list, start, end);

        public static ListRange<T> Range<T>(this IList<T> list, IndexRange range) =>
            new ListRange<T>(list, range);

        #endregion

        #region Array

        /// <summary>
        /// Collections copy themselves; any other source is enumerated into the array from
        /// arrayIndex by Core.Copy.
        /// </summary>
        public static void CopyTo<T>(this IEnumerable<T> source, T[] array, int arrayIndex)
        {
            var collection = source as ICollection<T>;
            if (collection != null)
                collection.CopyTo(array, arrayIndex);
            else
                Core.Copy(source, array, arrayIndex);
        }

        #endregion

        #region IEnumerable`1

        /// <summary>
        /// An ICollection&lt;T&gt; answers with its own Contains, and so with its own equality
        /// rules; any other source gets a linear scan with the default equality comparer.
        /// </summary>
        public static bool Contains<T>(this IEnumerable<T> source, T item)
        {
            var collection = source as ICollection<T>;
            if (collection != null)
                return collection.Contains(item);
            return Core.Contains(source, item);
        }
        
        /// <summary>
        /// Returns <see langword="true"/> if <paramref name="source"/> 
        /// contains more than one element. This method stops enumeration
        /// on the first or second element. 
        /// </summary>
        public static bool ContainsMoreThanOneItem<T>(this IEnumerable<T> source)
        {
            var cnt = ExtractCount(source);
            if (cnt >= 0)
                return cnt > 1;
            
            using(var e = source.GetEnumerator())
                return e.MoveNext() && e.MoveNext();
        }

        /// <summary>
        /// Returns <see langword="true"/> if <paramref name="source"/> 
        /// contains only one element. This method stops enumeration
        /// on the second element. 
        /// </summary>
        public static bool IsSingle<T>(this IEnumerable<T> source)
        {
            var cnt = ExtractCount(source);
            if (cnt >= 0)
                return cnt == 1;

            // Exactly one element means the first MoveNext succeeds and the second fails; an empty
            // source gives false.
            using (var e = source.GetEnumerator())
                return e.MoveNext() && !e.MoveNext();
        }

        public static bool TryGetSingle<T>(this IEnumerable<T> source, out T value)
        {
            // Always enumerates, even when the count is known, because it also needs the element.
            // It pulls at most two items and leaves value at default(T) for an empty or
            // multi-element source.
            using(var e = source.GetEnumerator())
            {
                if(e.MoveNext())
                {
                    var item = e.Current;
                    if(!e.MoveNext())
                    {
                        value = item;
                        return true;
                    }
                }
            }

            value = default(T);
            return false;
        }

        /// <summary>
        /// Materializes the sequence once through ToArray below, so later enumerations neither
        /// repeat the source's work nor see its later changes.
        /// </summary>
        public static IEnumerable<T> Cache<T>(this IEnumerable<T> source) => source.ToArray();
        
        public static T[] ToArray<T>(this IEnumerable<T> source)
        {
            // A known count lets the array be created at its final size and filled in one pass.
            // Otherwise Enumerable.ToArray builds it, and an empty result is replaced by the
            // shared Array<T>.Empty.
            var cnt = ExtractCount(source);
            if (cnt >= 0)
                return CreateArray(cnt, source);
            var res = S.ToArray(source);
            if (res.Length == 0)
                return Array<T>.Empty;
            return res;
        }

        private static T[] CreateArray<T>(int size, IEnumerable<T> items)
        {
            var array = ArrayHelper.Create<T>(size);
            Core.Copy(items, array, 0);
            return array;
        }

        /// <summary>
        /// Throws on null. A source that already implements ICountedEnumerable&lt;T&gt; is returned
        /// as is; anything else gets wrapped.
        /// </summary>
        public static ICountedEnumerable<T> ToCounted<T>(this IEnumerable<T> source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            var result = source as ICountedEnumerable<T>;
            if (result != null)
                return result;

            return new CountedEnumerable<T>(source);
        }

        /// <summary>
        /// Analog of Select receiving selector by IMapper interface.
        /// </summary>
        public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, IMapper<TSource, TResult> selector)
        {
            // Lazy: nothing is mapped until the result is enumerated, and each new enumeration
            // maps the items again.
            foreach (var item in source)
                yield return selector.Map(item);
        }

        /// <summary>
        /// Adds a single item lazily through Enumerable.Concat, after the source here and before it
        /// in Prepend.
        /// </summary>
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> source, T item) =>
            S.Concat(source, Iterators.Single(item));
        
        public static IEnumerable<T> Prepend<T>(this IEnumerable<T> source, T item) =>
            S.Concat(Iterators.Single(item), source);

        /// <summary>
        /// A list is read backwards by index without copying. Other sources go to
        /// Enumerable.Reverse, which has to buffer the whole sequence before yielding anything.
        /// </summary>
        public static IEnumerable<T> Reverse<T>(this IEnumerable<T> source)
        {
            var list = source as IList<T>;
            if (list != null)
                return Reverse(list);
            
            return S.Reverse(source);
        }

        /// <summary>
        /// Optimized list version of Reversed(...).
        /// </summary>
        public static IEnumerable<T> Reverse<T>(this IList<T> source)
        {
            // The iterator body runs only when enumeration starts, so Count is read once, at that
            // moment. An empty list yields nothing because the loop starts at -1.
            int count = source.Count;
            for(int index = count - 1; index >=0; --index)
                yield return source[index];
        }

        public static void ReverseContent<T>(this IList<T> target)
        {
            // Swaps mirrored pairs, moving inward until the indices meet. With an odd length the
            // middle element stays put; for example, [a, b, c] becomes [c, b, a] after one swap.
            for (int i = 0, j = target.Count - 1; i < j; i++, j--)
                target.Swap(i, j);
        }

        /// <summary>
        /// Returns the first match wrapped in Optional&lt;T&gt;, or Null.Value when nothing
        /// matches. Lists are scanned by index instead of through an enumerator.
        /// </summary>
        public static Optional<T> Find<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var list = source as IList<T>;
            if (list != null)
                return Find(list, predicate);
            foreach (var item in source)
                if (predicate(item))
                    return item;
            return Null.Value;
        }

        /// <summary>
        /// Optimized version of Find(this IEnumerable{T} source, ..).
        /// </summary>
        public static Optional<T> Find<T>(this IList<T> source, Func<T,bool> predicate)
        {
            for (int i = 0, cnt = source.Count; i < cnt; i++)
            {
                var item = source[i];
                if (predicate(item))
                    return item;
            }
            return Null.Value;
        }

        public static Optional<T> FindLast<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var list = source as IList<T>;
            if (list != null)
                return FindLast<IList<T>, T>(list, predicate);
            // The last match is only known at the end, so every element is tested and the latest
            // match is kept.
            Optional<T> result = Null.Value;
            foreach (var item in source)
                if (predicate(item))
                    result = item;
            return result;
        }

        public static Optional<T> FindLast<TList, T>(this IList<T> source, Func<T, bool> predicate)
        {
            // Scans from the back and stops at the first hit, which is the last match in list
            // order.
            for (int i = source.Count - 1; i >= 0; i--)
            {
                var item = source[i];
                if (predicate(item))
                    return item;
            }
            return Null.Value;
        }

        public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var list = source as IList<T>;
            if (list != null)
                return FindIndex(list, predicate);
            
            // Positions are counted alongside the enumeration, so the result equals the index the
            // item would have in a list; -1 means no match.
            int i = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                    return i;
                i++;
            }

            return -1;
        }

        public static int FindIndex<T>(this IList<T> source, Func<T, bool> predicate)
        {
            for (int i = 0, cnt = source.Count; i < cnt; i++)
                if (predicate(source[i]))
                    return i;
            return -1;
        }

        public static int FindLastIndex<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var list = source as IList<T>;
            if (list != null)
                return FindLastIndex(list, predicate);

            // Every element is tested; result keeps the position of the latest match, or -1 if
            // there was none.
            var result = -1;
            var index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                    result = index;
                index++;
            }

            return result;
        }

        /// <summary>
        /// 'FindLast' for lists
        /// </summary>
        public static int FindLastIndex<T>(this IList<T> source, Func<T, bool> predicate)
        {
            for (int index = source.Count - 1; index >= 0; index--)
                if (predicate(source[index]))
                    return index;
            return -1;
        }

        #region BinarySearch

        /// <summary>
        /// These overloads only forward to Core. The ref refers to the local parameter, so the
        /// caller's variable is never replaced; only the list's contents change, and only for Sort.
        /// </summary>
        public static bool BinarySearch<T>(this IList<T> list, T value, out int index) =>
            Core.BinarySearch(ref list, value, out index);

        public static bool BinarySearch<T>(this IList<T> list, T value, IComparer<T> comparer, out int index) =>
            Core.BinarySearch(ref list, value, comparer, out index);

        public static bool BinarySearch<T>(this IList<T> list, int start, int count, T value, out int index) =>
            Core.BinarySearch(ref list, start, count, value, out index);

        public static bool BinarySearch<T>(this IList<T> list, int start, int count, T value, IComparer<T> comparer, out int index) =>
            Core.BinarySearch(ref list, start, count, value, comparer, out index);

        public static bool BinarySearchByKey<TItem, TKey>(this IList<TItem> list,
            TKey key, IMapper<TItem, TKey> keyExtractor, out int index) =>
            Core.BinarySearchByKey(ref list, key, keyExtractor, out index);

        public static bool BinarySearchByKey<TItem, TKey>(this IList<TItem> list,
            TKey key, IMapper<TItem, TKey> keyExtractor, IComparer<TKey> keyComparer, out int index) =>
            Core.BinarySearchByKey(ref list, key, keyExtractor, keyComparer, out index);

        public static bool BinarySearchByKey<TItem, TKey>(this IList<TItem> list,
            int start, int count, TKey key, IMapper<TItem, TKey> keyExtractor, out int index) =>
            Core.BinarySearchByKey(ref list, start, count, key, keyExtractor, out index);

        public static bool BinarySearchByKey<TItem, TKey>(this IList<TItem> list,
            int start, int count, TKey key, IMapper<TItem, TKey> keyExtractor, IComparer<TKey> keyComparer, out int index) =>
            Core.BinarySearchByKey(ref list, start, count, key, keyExtractor, keyComparer, out index);
        #endregion

        #region Sort

        /// <summary>
        /// Sorting works in place, is not stable, and throws ArgumentOutOfRangeException for a
        /// range that does not fit inside the list.
        /// </summary>
        public static void Sort<T>(this IList<T> list) =>
            Core.Sort<IList<T>, T>(ref list);

        public static void Sort<T>(this IList<T> list, IComparer<T> comparer) =>
            Core.Sort(ref list, comparer);

        public static void Sort<T>(this IList<T> list, int start, int count) =>
            Core.Sort<IList<T>, T>(ref list, start, count);

        public static void Sort<T>(this IList<T> list, int start, int count, IComparer<T> comparer) =>
            Core.Sort(ref list, start, count, comparer);

        public static void SortByKey<TItem, TKey>(this IList<TItem> list, IMapper<TItem, TKey> keyExtractor) =>
            Core.SortByKey(ref list, keyExtractor);


        public static void SortByKey<TItem, TKey>(this IList<TItem> list, IMapper<TItem, TKey> keyExtractor, IComparer<TKey> keyComparer) =>
            Core.SortByKey(ref list, keyExtractor, keyComparer);

        public static void SortByKey<TItem, TKey>(this IList<TItem> list, int start, int count, IMapper<TItem, TKey> keyExtractor) =>
            Core.SortByKey(ref list, start, count, keyExtractor);

        public static void SortByKey<TItem, TKey>(this IList<TItem> list, int start, int count, IMapper<TItem, TKey> keyExtractor, IComparer<TKey> keyComparer) =>
            Core.SortByKey(ref list, start, count, keyExtractor, keyComparer);

        #endregion

        public static void Swap<T>(ref T value1, ref T value2)
        {
            var value = value1;
            value1 = value2;
            value2 = value;
        }

        public static void Swap<T>(this IList<T> list, int index1, int index2)
        {
            // Equal indices are a no-op, which skips one read and two writes.
            if (index1 != index2)
            {
                var value = list[index1];
                list[index1] = list[index2];
                list[index2] = value;
            }
        }

        /// <summary>
        /// Creates sorted by key buffer of indexes for the given items set.
        /// </summary>
        /// <param name="list">Enumeration of items to index</param>
        /// <param name="keyExtractor">Map of item to key values space id.</param>
        /// <returns>Integer position index array.</returns>
        public static KeyedSetBuffer<TKey, int> CreateIndex<TItem, TKey>(
            this IList<TItem> list, IMapper<TItem, TKey> keyExtractor) =>
            list.CreateIndex(keyExtractor, EqualityComparer<TKey>.Default);

        public static KeyedSetBuffer<TKey, int> CreateIndex<TItem, TKey>(
            this IList<TItem> list, IMapper<TItem, TKey> keyExtractor, IEqualityComparer<TKey> keyComparer) =>
            list.CreateIndex(0, list.Count, keyExtractor, keyComparer);

        public static KeyedSetBuffer<TKey, int> CreateIndex<TItem, TKey>(
            this IList<TItem> list, int start, int count, IMapper<TItem, TKey> keyExtractor) =>
            list.CreateIndex(start, count, keyExtractor, EqualityComparer<TKey>.Default);

        public static KeyedSetBuffer<TKey, int> CreateIndex<TItem, TKey>(
            this IList<TItem> list, int start, int count, IMapper<TItem, TKey> keyExtractor, IEqualityComparer<TKey> keyComparer)
        {
            // The buffer stores the positions start .. start + count - 1 instead of the items. The
            // mapper built from the list and keyExtractor gives each position the key of the item
            // there, and keyComparer compares those keys.
            var set = new KeyedSetBuffer<TKey, int>(count, Mappers.ListIndexToItemKey(list, keyExtractor), keyComparer);
            for (int i = 0; i < count; i++)
                set.Add(start + i);
            return set;
        }

        #region List modification

        /// <summary>
        /// Takes the item at index out and reinserts it at newIndex by shifting the items in
        /// between one place; returns false when the two positions are equal. Example: moving index
        /// 0 to 2 in [a, b, c, d] shifts b and c left and gives [b, c, a, d].
        /// </summary>
        public static bool Move<T>(this IList<T> list, int index, int newIndex)
        {
            if (index < 0 || index >= list.Count)
                throw new ArgumentOutOfRangeException("index");
            if (index == newIndex)
                return false;
            if (newIndex < 0 || newIndex >= list.Count)
                throw new ArgumentOutOfRangeException("newIndex");

            var item = list[index];
            if (index < newIndex)
                // Move item in the list from left to right side
                for (int i = index; i < newIndex; ++i) list[i] = list[i + 1];
            else
                // Move item in the list from right to left side
                for (int i = index; i > newIndex; --i) list[i] = list[i - 1];

            // Place removed value...
            list[newIndex] = item;

            return true;
        }

        /// <remarks>
        /// Implementation notes:
        /// <ul>
        /// <li>Uses enumerators to iterate over tree without recursion</li>
        /// <li>Handles cycles by the cycle resolver</li>
        /// <li>There are expandSource parameter for follow different hierarchies.</li>
        /// </ul>
        /// </remarks>
        public static SetBuffer<T> DependenceOrder<T>(this IEnumerable<T> source
            , Func<T, IEnumerable<T>> dependencyProvider
            , IEqualityComparer<T> comparer = null
            , Func<T[], int> cycleResolver = null
            , bool expandSource = false)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (dependencyProvider == null)
                throw new ArgumentNullException("dependencyProvider");

            if (comparer == null)
                comparer = EqualityComparer<T>.Default;

            // buffer holds the source items when expandSource is false, and sorted collects the
            // output in dependencies-first order. clstat records visited dependencies that are not
            // source items, so each is walked only once and left out of the result.
            var buffer = new SetBuffer<T>(comparer);
            var sorted = new SetBuffer<T>(comparer);
            var clstat = new SetBuffer<T>(comparer);

            // Without expansion, the source is loaded up front so that membership in it can be
            // tested later; an empty source returns the empty buffer at once.
            if (!expandSource)
            {
                buffer.Put(source);
                if (buffer.Count == 0)
                    return buffer;
                sorted.Capacity = buffer.Count;
            }

            // itemsPath is the stack of suspended enumerators along the current descent, each
            // keyed by its Current item, so an item that reappears on the path shows up as a
            // cycle. processor is the enumerator being advanced: first the one over the source,
            // then the one over the dependencies of the item on top of the path.
            var itemsPath = new KeyedSetBuffer<T, IEnumerator<T>>(Mappers.EnumeratorToItem<T>(), comparer);
            IEnumerator<T> processor = expandSource ? source.GetEnumerator() : (IEnumerator<T>)buffer.GetEnumerator();

            while (true)
            {
                // An exhausted enumerator means every dependency of the item below it has been
                // handled. Popping brings back the enumerator whose Current is that item, and the
                // item is then added: to sorted if it is top-level, a source item, or expandSource
                // is on, and to clstat otherwise. Adding an item only after its dependencies gives
                // the dependencies-first order.
                if (!processor.MoveNext())
                {
                    // Ascend
                    if (!itemsPath.TryRemoveFromBack(out processor))
                        break;

                    // Skip all processed intermediate items
                    if (expandSource || itemsPath.Count == 0 || buffer.Contains(processor.Current))
                        sorted.Add(processor.Current);
                    else
                        clstat.Add(processor.Current);
                    continue;
                }

                // Each cycle try to find or build new path from leaf to root.

                if (sorted.Contains(processor.Current)) // Sort ever added item
                    continue;
                // A non-source dependency that was already walked is not walked again. At the top
                // level the check is unnecessary, because top-level items come from buffer, and
                // clstat never holds buffer items.
                if (!expandSource && itemsPath.Count > 0 && clstat.Contains(processor.Current))
                    continue;

                // Descend
                if (itemsPath.Put(processor))
                {
                    // On descent, the current enumerator stays on the path with its Current as the
                    // key, and the loop now walks that item's dependencies. A false return from
                    // Put is handled below as the item already being on the path.
                    processor = dependencyProvider(processor.Current).GetEnumerator();
                    continue;
                }

                // Found cycle
                int cycleStart = itemsPath.IndexOf(processor.Current);
                int cycleCount = itemsPath.Count - cycleStart;

                var cycleSet = new T[cycleCount];
                for (int i = 0; i < cycleSet.Length; i++)
                    cycleSet[i] = itemsPath.GetAt(cycleStart + i).Current;

                // The resolver picks a position r in cycleSet. Having no resolver, or getting a
                // negative answer, raises CircularDependenceException.
                var resolution = cycleResolver != null ? cycleResolver(cycleSet) : -1;
                if (resolution < 0)
                    throw new CircularDependenceException(cycleSet);

                // Once r is valid, cycleCount - r - 1 enumerators are popped. processor becomes
                // the one walking cycleSet[r]'s dependencies, still positioned on its successor,
                // so the next MoveNext drops that one edge. For [A, B, C] and r = 0, two
                // enumerators are popped, A's dependency B is skipped, and A's remaining
                // dependencies are walked.
                if (resolution >= cycleCount)
                    throw new InvalidOperationException("Incorrect resolver.");

                // Item is included to a specific cycle.
                for (int remaining = cycleCount - resolution - 1; remaining > 0; --remaining)
                    processor = itemsPath.RemoveFromBack();
                // Continue processing with processor over unresolved item.
            }

            // With expandSource set, every item the walk reached is in sorted, dependencies
            // included; otherwise only source items are.
            return sorted;
        }

        #endregion
        #endregion

        #endregion
    }
}
