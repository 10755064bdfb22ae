using System;
using System.Diagnostics;


namespace VALNOTEC.Core {
        /// <summary>
        /// Предоставляет статические методы для работы с типом <see cref="IValueDecorator"/>.
        /// </summary>
        public static class ValueDecorator {
            /// <summary>
            /// Возвращает тип значения украшения.
            /// </summary>
            /// <typeparam name="T">Тип указанного объекта.</typeparam>
            /// <param name="decorator">Указанный объект.</param>
            /// <returns>Тип значения украшения.</returns>
            public static Type GetValueType<T>(T decorator) where T : IValueDecorator {
                // Constraining T to a value type avoids boxing the decorator here.
                return decorator.ValueType;
            }

            /// <summary>
            /// Возвращает тип указанного объекта.
            /// </summary>
            /// <typeparam name="T">Тип указанного объекта (служит для описания значения украшения).</typeparam>
            /// <param name="decorator">Указанный объект.</param>
            /// <returns>Тип указанного объекта.</returns>
            public static Type GetDecoratorType<T>(T decorator) where T : IValueDecorator {
                return decorator.DecoratorType;
            }

            /// <summary>
            /// Возвращает значение украшения.
            /// </summary>
            /// <typeparam name="T">Тип указанного объекта (служит для описания значения украшения).</typeparam>
            /// <param name="decorator">Указанный объект.</param>
            /// <returns>Значение украшения.</returns>
            public static object GetValue<T>(T decorator) where T : IValueDecorator {
                return decorator.Value;
            }
    }
    /// <summary>
    /// Представляет значение, помеченное типом декоратора.
    /// Значения с разными типами декоратора различаются на уровне типов.
    /// </summary>
    /// <typeparam name="TValue">Тип декорируемого значения.</typeparam>
    /// <typeparam name="TDecorator">Тип декоратора.</typeparam>
    [Serializable]
    public struct ValueDecorator<TValue, TDecorator> : IValueDecorator, IEquatable<ValueDecorator<TValue, TDecorator>>, IComparable<ValueDecorator<TValue, TDecorator>>
        where TValue : struct, IEquatable<TValue>, IComparable<TValue> {
        /// <summary>
        /// Значение.
        /// </summary>
        private TValue value;
        /// <summary>
        /// Возвращает декорируемое значение.
        /// </summary>
        public TValue Value {
            get {
                return this.value;
            }
        }
        #region Методы
        /// <summary>
        /// Проинициализировать экземпляр класса данными <see cref="ValueDecorator{TValue, TDecorator}"/>
        /// </summary>
        /// <param name="value">Сведения для инициализации.</param>
        public ValueDecorator(TValue value) {
            this.value = value;
        }

        /// <summary>
        /// Возвращает хеш-код.
        /// </summary>
        /// <returns>Хеш-код значения с учетом типа декоратора.</returns>
        public override int GetHashCode() {
            // Each decorator type has its own mask, so equal values under different decorators
            // usually hash differently.
            return ValueDecorator<TValue, TDecorator>.HashCodeMask ^ this.value.GetHashCode();
        }

        /// <summary>
        /// Определяет, равен ли указанный объект текущему экземпляру.
        /// </summary>
        /// <param name="obj">Проверяемый объект.</param>
        /// <returns> TRUE, если указанный объект того же типа и содержит равное значение.</returns>
        public override bool Equals(object obj) {
            if (obj is ValueDecorator<TValue, TDecorator>) {
                // A decorator of another TDecorator type is never equal, even with an equal value.
                return this.value.Equals(((ValueDecorator<TValue, TDecorator>)obj).value);
            }
            return false;
        }
        /// <summary>
        /// Возвращает строковое представление данных.
        /// </summary>
        /// <returns>Строка, содержащая декорируемые данные.</returns>
        public override string ToString() {
            // Only the decorator's short type name is shown. Example: "Id[5]".
            return string.Format("{0}[{1}]", typeof(TDecorator).Name, this.value);
        }
        /// <summary>
        /// Сравнивает значение текущего экземпляра со значением другого экземпляра и
        /// определяет позицию в порядке сортировки.
        /// </summary>
        /// <param name="other">Другой объект для сравнения.</param>
        /// <returns>Отрицательное число, если текущий экземпляр предшествует объекту other, положительное – если текущий экземпляр следует
        /// за объектом other, 0 - если оба объекта имеют одинаковую позицию в порядке сортировки.</returns>
        public int CompareTo(ValueDecorator<TValue, TDecorator> other) {
            return this.value.CompareTo(other.value);
        }
        /// <summary>
        /// Указывает, равно ли значение текущего экземпляра значению другого экземпляра.
        /// </summary>
        /// <param name="other">Экземпляр, сравниваемый с текущим.</param>
        /// <returns>TRUE, если текущее значение равно значению указанного параметра.</returns>
        public bool Equals(ValueDecorator<TValue, TDecorator> other) {
            return this.value.Equals(other.value);
        }
        #endregion
        #region Операторы
        /// <summary>
        /// Преобразует указанное значение в декорированное значение.
        /// </summary>
        /// <param name="value">Декорируемые данные.</param>
        /// <returns>Декорированное значение.</returns>
        public static implicit operator ValueDecorator<TValue, TDecorator>(TValue value) {
            return new ValueDecorator<TValue, TDecorator>(value);
        }

        /// <summary>
        /// Оператор логического равенства.
        /// </summary>
        /// <param name="x">Операнд x.</param>
        /// <param name="y">Операнд y.</param>
        /// <returns>TRUE, если операнды эквивалентны.</returns>
        public static bool operator ==(ValueDecorator<TValue, TDecorator> x, ValueDecorator<TValue, TDecorator> y) {
            return x.Equals(y);
        }

        /// <summary>
        /// Оператор логического неравенства.
        /// </summary>
        /// <param name="x">Операнд  x.</param>
        /// <param name="y">Операнд y.</param>
        /// <returns>TRUE, если операнды не эквивалентны.</returns>
        public static bool operator !=(ValueDecorator<TValue, TDecorator> x, ValueDecorator<TValue, TDecorator> y) {
            return !x.Equals(y);
        }

        /// <summary>
        /// Преобразует специальный <see cref="Null"/> тип в декорированное значение по умолчанию.
        /// </summary>
        /// <param name="value">Исходный <see cref="Null"/> объект.</param>
        public static implicit operator ValueDecorator<TValue, TDecorator>(Null value) {
            // Null converts to the default, with the value equal to default(TValue).
            return default(ValueDecorator<TValue, TDecorator>);
        }
        #endregion
        /// <summary>
        /// Тип значения украшения.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Type IValueDecorator.ValueType {
            get {
                return typeof(TValue);
            }
        }
        /// <summary>
        /// Тип украшения.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Type IValueDecorator.DecoratorType {
            get {
                return typeof(TDecorator);
            }
        }
        /// <summary>
        /// Украшение (значение).
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IValueDecorator.Value {
            get {
                return this.value;
            }
        }
        /// <summary>
        /// Двоичное отображение константы (маска хеширования).
        /// </summary>
        private static readonly int HashCodeMask = MathUtils.Rotate(typeof(TDecorator).GetHashCode(), -3);
    }
}
