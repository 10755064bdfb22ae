using System.Collections.Generic;
using System.Linq;


namespace VALNOTEC.Core {
    /// <summary>
    /// Предоставляет методы расширения для работы с объектами типа <see cref="KeyValuePair{TKey,TValue}"/>.
    /// </summary>
    public static class KeyValuePairExtensions {
        /// <summary>
        /// Возвращает значения ключей из перечисляемых объектов <see cref="KeyValuePair{TKey,TValue}"/>.
        /// </summary>
        /// <typeparam name="TKey">Тип ключей.</typeparam>
        /// <typeparam name="TValue">Тип значений.</typeparam>
        /// <param name="source">Перечисляемые объекты.</param>
        /// <returns>Значения ключей.</returns>
        public static IEnumerable<TKey> Keys<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> source) {
            // Deferred: source is enumerated only when the result is.
            return source.Select(item => item.Key);
        }

        /// <summary>
        /// Возвращает значения из перечисляемых объектов <see cref="KeyValuePair{TKey,TValue}"/>.
        /// </summary>
        /// <typeparam name="TKey">Тип ключей.</typeparam>
        /// <typeparam name="TValue">Тип значений.</typeparam>
        /// <param name="source">Перечисляемые объекты.</param>
        /// <returns>Значения.</returns>
        public static IEnumerable<TValue> Values<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> source) {
            // This is deferred, like Keys.
            return source.Select(item => item.Value);
        }
    }
}
