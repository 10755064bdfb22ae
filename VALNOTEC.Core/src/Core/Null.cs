using System;
using System.Diagnostics;


namespace VALNOTEC.Core {
    /// <summary>
    /// Представляет нулевое значение.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class Null {
        /// <summary>
        /// The private constructor keeps Value as the only instance.
        /// </summary>
        private Null() {
        }

        /// <summary>
        /// Нулевое значение.
        /// </summary>
        public static readonly Null Value = new Null();

        /// <summary>
        /// Возвращает 0.
        /// </summary>
        /// <returns>0.</returns>
        public override int GetHashCode() {
            return 0;
        }

        /// <summary>
        /// Определяет, равен ли указанный объект нулевому значению.
        /// </summary>
        /// <param name="obj">Указанный объект.</param>
        /// <returns>TRUE, если объект равен нулевому значению.</returns>
        public override bool Equals(object obj) {
            // Null, a null reference and DBNull are all treated as equal. The reverse comparisons,
            // such as DBNull.Equals, do not see it that way.
            return obj == this || (obj == null) || (obj == DBNull.Value);
        }

        /// <summary>
        /// Возвращает null.
        /// </summary>
        /// <returns>null.</returns>
        public override string ToString() {
            // ToString returns null so the value formats as empty.
            return null;
        }
    }
}
