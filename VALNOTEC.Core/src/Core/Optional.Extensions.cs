namespace VALNOTEC.Core {
    /// <summary>
    /// Необязательная ссылка.
    /// </summary>
    public static class Optional {
        #region Необязательная ссылка
        /// <summary>
        /// Вычисляет оболочку <see cref="Optional{T}"/> для указанного значения.
        /// </summary>
        /// <typeparam name="T">Тип указанного значения.</typeparam>
        /// <param name="source">Указанное значение.</param>
        /// <returns>Вычисленная оболочка формы <see cref="Optional{T}"/>.</returns>
        public static Optional<T> ToOptional<T>(this T source) {
            return new Optional<T>(source);
        }
        /// <summary>
        /// Вычисляет оболочку <see cref="System.Nullable{T}"/> для указанного значения.
        /// </summary>
        /// <typeparam name="T">Тип указанного значения.</typeparam>
        /// <param name="source">Указанное значение.</param>
        /// <returns>Вычисленная оболочка формы <see cref="System.Nullable{T}"/>.</returns>
        public static T? ToNullable<T>(this Optional<T> source) where T : struct {
            // An empty Optional maps to a null Nullable.
            return source.hasValue ? new T?(source.value) : default(T?);
        }
        /// <summary>
        /// Вычисляет необязательную ссылку для указанного значения.
        /// </summary>
        /// <typeparam name="TInput">Входной тип указанного значения.</typeparam>
        /// <typeparam name="TOutput">Выходной тип указанного значения.</typeparam>
        /// <param name="source">Указанное значение.</param>
        /// <returns>Вычисленная необязательная ссылка.</returns>
        public static Optional<TOutput> ToBase<TInput, TOutput>(this Optional<TInput> source) where TInput : TOutput {
            // The hasValue flag is carried over unchanged, so an empty input stays empty after the
            // upcast.
            return new Optional<TOutput>((TOutput)source.value, source.hasValue);
        }
        /// <summary>
        /// Возвращает объект формы <see cref="Optional{T}"/> для указанной ссылки.
        /// </summary>
        /// <typeparam name="T">Тип указанной ссылки.</typeparam>
        /// <param name="source">Указанная ссылка.</param>
        /// <returns>Возвращаемый объект формы <see cref="Optional{T}"/> (если ссылка содержит пустое значение, то значение также будет пустым).</returns>
        public static Optional<T> AsOptional<T>(this T source) where T : class {
            // For reference types, null is the empty state.
            return (source == null) ? new Optional<T>() : new Optional<T>(source);
        }
        /// <summary>
        /// Возвращает оболочку <see cref="Optional{T}"/> для указанной ссылки.
        /// </summary>
        /// <typeparam name="T">Тип указанной ссылки.</typeparam>
        /// <param name="source">Указанная ссылка.</param>
        /// <returns>Возвращаемый объект <see cref="Optional{T}"/> (если ссылка содержит пустое значение, то значение также будет пустым).</returns>
        public static Optional<T> AsOptional<T>(this T? source) where T : struct {
            // A null Nullable becomes an empty Optional rather than an Optional holding a default.
            return (source == null) ? new Optional<T>() : new Optional<T>(source.Value);
        }
        /// <summary>
        /// Получает указанное значение.
        /// </summary>
        /// <typeparam name="T">Тип указанного объекта.</typeparam>
        /// <param name="value">Указанный объект.</param>
        /// <returns>Полученное значение.</returns>
        public static T Value<T>(this T value) where T : class {
            T result = value;
            if (value == null) {
                // Only null is rejected. The reference is returned unchanged.
                throw new System.InvalidOperationException("Value is undefined.");
            }
            return result;
        }
        /// <summary>
        /// Получает указанное значение или значение по умолчанию.
        /// </summary>
        /// <typeparam name="T">Тип указанного объекта.</typeparam>
        /// <param name="value">Указанный объект.</param>
        /// <returns>Полученное значение или значение по умолчанию</returns>
        public static T GetValueOrDefault<T>(this T value) where T : class {
            // For a class the default is null, so the reference itself is the answer.
            return value;
        }
        /// <summary>
        /// Определяет, содержит ли объект указанное значение.
        /// </summary>
        /// <typeparam name="T">Тип указанного объекта.</typeparam>
        /// <param name="value">Указанный объект.</param>
        /// <returns>TRUE, если значение не равно NULL.</returns>
        public static bool HasValue<T>(this T value) where T : class {
            return value != null;
        }
        #endregion
    }
}
