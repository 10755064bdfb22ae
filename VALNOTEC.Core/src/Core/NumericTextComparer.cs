using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace VALNOTEC.Core {
    /// <summary>
    /// Предоставляет методы манипулирования текстом.
    /// Класс цифрового сравнения и сортировки строк.
    /// Сравнивает строки, содержащиеся в различных слоях, разделенных точками,
    /// в том числе, цифровые и буквенные символы.
    /// </summary>
    public static class TextComparer {
        /// <summary>
        /// Цифровой компаратор для сравнения строк.
        /// </summary>
        public static NumericTextComparer Numeric {
            get {
                // The comparer is stateless, so one shared instance serves every caller.
                return NumericTextComparer.Instance;
            }
        }
    }
    /// <summary>
    /// Цифровой компаратор для сравнения строк.
    /// </summary>
    public sealed class NumericTextComparer : IComparer<string>, IComparer<object>, IComparer {
        private NumericTextComparer() {
        }

        int IComparer<object>.Compare(object x, object y) {
            // A non-string argument throws InvalidCastException.
            return this.Compare((string)x, (string)y);
        }

        int IComparer.Compare(object x, object y) {
            return this.Compare((string)x, (string)y);
        }

        /// <summary>
        /// Сравнивает две строки и возвращает значение, которое показывает,
        /// идет ли первый объект перед вторым,
        /// следует ли за вторым
        /// или появляется в той же позиции в порядке сортировки.
        /// </summary>
        /// <param name="s1">Первый объект для сравнения</param>
        /// <param name="s2">Второй объект для сравнения</param>
        /// <returns>
        /// Отрицательное число - если s1 предшествует s2;
        /// 0 - если s1 и s2 занимают одинаковую позицию в порядке сортировки;
        /// положительное число - если s1 стоит за s2.
        /// </returns>
        public int Compare(string s1, string s2) {
            // null всегда меньше не null
            if (s1 == null) {
                return s2 == null ? 0 : -1;
            }

            if (s2 == null) {
                return 1;
            }

            // CompareData is a struct, so each string keeps its own cursor without allocation.
            CompareData d1 = new CompareData(s1);
            CompareData d2 = new CompareData(s2);
            // Text tokens are compared using the current culture, so ordering can differ between
            // machines.
            CompareInfo c = CultureInfo.CurrentCulture.CompareInfo;

            // номер слоя, строка-разделитель - точка
            while (d1.Length != 0 && d2.Length != 0) {
                // определение длины слоя
                d1.DetermineLevel();
                d2.DetermineLevel();
                // Within a dotted level, the text is split into alternating digit runs and
                // non-digit runs.
                while (d1.LevelLength != 0 && d2.LevelLength != 0) {
                    // определение типа строки в слое - цифровой или нет
                    d1.DetermineType();
                    d2.DetermineType();
                    if (d1.IsNumeric != d2.IsNumeric) {
                        // если типы разные, то сравниваем в лексикографической мере
                        return c.Compare(d1.Text, d1.Start, d1.LevelLength, d2.Text, d2.Start, d2.LevelLength, CompareOptions.IgnoreCase);
                    }
                    // определение подстроки с цифрами или буквами
                    d1.DetermineToken();
                    d2.DetermineToken();
                    int temp;
                    if (!d1.IsNumeric) {
                        // если типы одинаковые и строки текстовые, сравниваем в лексикографической мере
                        temp = c.Compare(d1.Text, d1.TokenStart, d1.TokenLength, d2.Text, d2.TokenStart, d2.TokenLength, CompareOptions.IgnoreCase);
                    }
                    else {
                        // иначе (в случае цифровых подстрок) сравниваем числа
                        if (d1.TokenLength != d2.TokenLength) {
                            // Leading zeros have already been trimmed, so a longer digit run is a
                            // larger number. Example: "10" sorts after "9".
                            return (d1.TokenLength < d2.TokenLength) ? -1 : 1;
                        }
                        // Equal-length digit runs compare correctly by ordinal character order.
                        temp = string.CompareOrdinal(d1.Text, d1.TokenStart, d2.Text, d2.TokenStart, d1.TokenLength);
                        if (temp == 0) {
                            // On equal values, the one with more leading zeros sorts first.
                            // Example: "007" precedes "7".
                            temp = (d2.TokenStart - d2.Start).CompareTo(d1.TokenStart - d1.Start);
                        }
                    }

                    if (temp != 0) {
                        return temp;
                    }

                    // указатели на начало следующей подстроки
                    d1.Start = d1.TokenStart + d1.TokenLength;
                    d2.Start = d2.TokenStart + d2.TokenLength;
                }
                // сравнение на длину слоя
                if (d1.LevelLength != d2.LevelLength) {
                    // When one level runs out of tokens first, the shorter level sorts earlier, so
                    // "1.2" sorts before "1.2a".
                    return (d1.LevelLength < d2.LevelLength) ? -1 : 1;
                }
                // проверка оставшейся строки на наличие символов для анализа
                if (d1.Length == 0 || d2.Length == 0) {
                    break;
                }
                // переход к новому слою и к сравнению нового слоя
                d1.Start++;
                d2.Start++;
                d1.Length--;
                d2.Length--;
            }
            // сравнение по длине оставшейся части строк
            return d1.Length.CompareTo(d2.Length);
        }

        /// <summary>
        /// Свойство получения глобального числового компаратора.
        /// </summary>
        public static readonly NumericTextComparer Instance = new NumericTextComparer();

        /// <summary>
        /// Внутренняя структура компаратора для работы с данными.
        /// </summary>
        private struct CompareData {
            public string Text;
            public int Start;
            public int Length;
            public int LevelLength;
            public int TokenStart;
            public int TokenLength;
            public bool IsNumeric;

            public CompareData(string source) {
                this = default(CompareData);
                this.Text = source;
                this.Length = source.Length;
            }

            public void DetermineLevel() {
                // The dot search stays within the unconsumed part. Length keeps the characters
                // still after this level.
                int index = this.Text.IndexOf('.', this.Start, this.Length);
                this.LevelLength = (index < 0) ? this.Length : (index - this.Start);
                this.Length -= this.LevelLength;
            }
            public void DetermineType() {
                this.IsNumeric = char.IsDigit(this.Text, this.Start);
            }
            public void DetermineToken() {
                this.TokenStart = this.Start;
                this.TokenLength = 0;
                // This consumes characters while their digit class matches the first one,
                // decrementing LevelLength as it goes.
                for (int p = this.TokenStart; this.LevelLength != 0 && (char.IsDigit(this.Text, p) == this.IsNumeric); p++) {
                    this.TokenLength++;
                    this.LevelLength--;
                }
                if (this.IsNumeric) {
                    // Leading zeros are dropped, but one digit is kept so "000" reads as "0".
                    while ((this.TokenLength > 1) && (this.Text[this.TokenStart] == '0')) {
                        this.TokenLength--;
                        this.TokenStart++;
                    }
                }
            }
        }
    }
}
