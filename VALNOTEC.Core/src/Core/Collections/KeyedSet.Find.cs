/*
 * Extension lookups that turn TryGetItem's found/not-found result into an Optional, giving
 * Null.Value when the key is absent.
 */
using System.Diagnostics.CodeAnalysis;

namespace VALNOTEC.Core.Collections {
    public static class KeyedSet {

        public static Optional<TItem> Find<TKey, TItem>(this KeyedSetBuffer<TKey, TItem> target, TKey key) {
            TItem result;
            if (target.TryGetItem(key, out result))
                return result;
            return Null.Value;
        }

        /// <summary>
        /// Delegates to the buffer overload through the set's buffer field.
        /// </summary>
        public static Optional<TItem> Find<TKey, TItem>(this KeyedSet<TKey, TItem> target, TKey key) {
            return Find(target.buffer, key);
        }
    }
}
