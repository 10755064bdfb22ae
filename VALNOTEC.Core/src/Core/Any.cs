using System.Diagnostics;


namespace VALNOTEC.Core {
    /// <summary>
    /// Представляет значение по умолчанию.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class Any {
        /// <summary>
        /// The private constructor keeps Value as the only instance.
        /// </summary>
        private Any() {
        }

        /// <summary>
        /// Значение по умолчанию.
        /// </summary>
        public static readonly Any Value = new Any();

        /// <summary>
        /// Возвращает -1.
        /// </summary>
        /// <returns>-1.</returns>
        public override int GetHashCode() {
            return -1;
        }

        /// <summary>
        /// Всегда возвращает TRUE.
        /// </summary>
        /// <param name="obj">Проверяемый объект.</param>
        /// <returns>TRUE.</returns>
        public override bool Equals(object obj) {
            // Any equals everything, so equality with it is not symmetric or transitive for other
            // types.
            return true;
        }

        /// <summary>
        /// Возвращает Any.
        /// </summary>
        /// <returns>Any.</returns>
        public override string ToString() {
            return "Any";
        }
    }
}
