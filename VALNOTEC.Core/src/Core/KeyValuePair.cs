using System.Collections.Generic;


namespace VALNOTEC.Core {
    /// <summary>
    /// Предоставляет статические методы для расширения функциональности структуры <see cref="KeyValuePair{TKey,TValue}"/>.
    /// </summary>
    public static class KeyValuePair {
        /// <summary>
        /// Вычисляет структуру <see cref="KeyValuePair{TKey,TValue}"/> из указанных элементов.
        /// </summary>
        /// <typeparam name="TKey">Тип ключа.</typeparam>
        /// <typeparam name="TValue">Тип значения.</typeparam>
        /// <param name="key">Значения ключа.</param>
        /// <param name="value">Значение.</param>
        /// <returns>Вычисленная структура.</returns>
        public static KeyValuePair<TKey, TValue> Create<TKey, TValue>(TKey key, TValue value) {
            // This lets the type arguments be inferred from key and value.
            return new KeyValuePair<TKey, TValue>(key, value);
        }
    }
}
