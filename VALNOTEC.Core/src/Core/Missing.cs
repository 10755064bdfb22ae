using System.Diagnostics;


namespace VALNOTEC.Core {
    /// <summary>
    /// Представляет отсутствующее значение.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class Missing {
        /// <summary>
        /// The private constructor keeps Value as the only instance.
        /// </summary>
        private Missing() {
        }

        /// <summary>
        /// Отсутствующее значение.
        /// </summary>
        public static readonly Missing Value = new Missing();

        /// <summary>
        /// Возвращает -1.
        /// </summary>
        /// <returns>-1.</returns>
        public override int GetHashCode() {
            return -1;
        }

        /// <summary>
        /// Определяет, является ли указанный объект отсутствующим.
        /// </summary>
        /// <param name="obj">Указанный объект.</param>
        /// <returns>TRUE, если значение отсутствует.</returns>
        public override bool Equals(object obj) {
            // Missing equals itself and Any only. It shares hash -1 with Any so the two can match
            // in hashed lookups.
            return obj == this || obj == Any.Value;
        }

        /// <summary>
        /// Возвращает Missing.
        /// </summary>
        /// <returns>Missing.</returns>
        public override string ToString() {
            return "Missing";
        }
    }
}
