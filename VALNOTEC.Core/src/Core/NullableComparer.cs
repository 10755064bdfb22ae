using System;


namespace VALNOTEC.Core {
    /// <summary>
    /// Предоставляет методы сравнения значений, допускающих пустое значение.
    /// </summary>
    public static class NullableComparer {
        /// <summary>
        /// Вычисление хэша указанного значения.
        /// </summary>
        /// <typeparam name="T">Тип указанного значения.</typeparam>
        /// <param name="x">Указанное значение.</param>
        /// <returns>Вычисленный хэш.</returns>
        public static int GetHashCode<T>(T? x) where T : struct, IEquatable<T> {
            // Null hashes to 0, the same as any value whose own hash is 0.
            return x == null ? 0 : x.GetValueOrDefault().GetHashCode();
        }
        /// <summary>
        /// Проверка указанных значений на равенство.
        /// </summary>
        /// <typeparam name="T">Тип указанных значений.</typeparam>
        /// <param name="x">Значение X.</param>
        /// <param name="y">Значение Y.</param>
        /// <returns>Значение true - если значения равны, false - если значения не равны.</returns>
        public static bool Equals<T>(T? x, T? y) where T : struct, IEquatable<T> {
            // Two nulls are equal. A null is never equal to a value.
            return x == null ? y == null : y != null && x.GetValueOrDefault().Equals(y.GetValueOrDefault());
        }
        /// <summary>
        /// Метод сравнения двух объектов и определения того, является первый объект меньше второго, равным или больше его.
        /// </summary>
        /// <typeparam name="T">Тип сравниваемых объектов.</typeparam>
        /// <param name="x">Первый сравниваемый объект.</param>
        /// <param name="y">Второй сравниваемый объект.</param>
        /// <returns>Отрицательное число, если первый объект меньше, 0 — если оба объекта равны, или положительное число, если первый объект больше.</returns>
        public static int Compare<T>(T? x, T? y) where T : struct, IComparable<T> {
            // Null sorts before every value, and two nulls compare equal.
            return x == null ? y == null ? 0 : -1 : y == null ? 1 : x.GetValueOrDefault().CompareTo(y.GetValueOrDefault());
        }
    }
}
