using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;


namespace VALNOTEC.Core {
    /// <summary>
    /// Математическая библиотека.
    /// </summary>
    public static class MathUtils {
        #region Целые числа

        /// <summary>
        /// Циклический сдвиг указанного значения.
        /// </summary>
        /// <param name="value">32-разрядное целое число.</param>
        /// <param name="count">Количество бит, на которое необходимо сдвинуть значение.</param>
        /// <returns>Сдвинутое значение.</returns>
        public static int Rotate(int value, int count) {
            // The cast to uint makes the right shifts logical, so the sign bit is not smeared into
            // the vacated bits.
            uint number = (uint)value;
            if (count < 0) {
                // A negative count rotates left. Masking with 31 keeps the shift in 0..31, so -33
                // behaves like -1.
                int shift = -count & 31;
                // When shift is 0, C# masks the 32 - shift = 32 shift to 0, and the result is
                // number | number, which is the unchanged value.
                return (int)((number << shift) | (number >> (32 - shift)));
            }
            else {
                // A positive count rotates right. For example, Rotate(1, 1) moves bit 0 to bit 31
                // and yields int.MinValue.
                int shift = count & 31;
                return (int)((number >> shift) | (number << (32 - shift)));
            }
        }

        /// <summary>
        /// Вычисление медианы указанных значений.
        /// Медиана вычисляется без переполнения.
        /// </summary>
        /// <param name="left">Минимальное целое число.</param>
        /// <param name="right">Максимальное целое число.</param>
        /// <returns>Значение медианы.</returns>
        public static int Median(int left, int right) {
            // Halving the difference instead of the sum keeps (left + right) from overflowing when
            // left <= right and both have the same sign. Example: left 4, right 10 gives 4 + 3 =
            // 7.
            return left + (right - left) / 2;
        }

        /// <summary>
        /// Перестановка байтов в указанном значении.
        /// </summary>
        /// <param name="value">16-разрядное целое число.</param>
        /// <returns>Целое число с перестановленными байтами.</returns>
        public static short ReverseBytes(short value) {
            // The ushort cast drops sign extension before the right shift. The left-shifted upper
            // part is cut off by the short cast, so 0x1234 becomes 0x3412.
            return (short)(((value << 8) | (ushort)value >> 8));
        }

        /// <summary>
        /// Перестановка байтов в указанном значении.
        /// </summary>
        /// <param name="value">32-разрядное целое число.</param>
        /// <returns>Целое число с перестановленными байтами.</returns>
        public static int ReverseBytes(int value) {
            // The final uint shift stops the top byte's sign from spreading. Example: 0x11223344
            // becomes 0x44332211.
            return (value << 24) | ((value & 0xFF00) << 8) | ((value & 0xFF0000) >> 8) | (int)((uint)value >> 24);
        }

        /// <summary>
        /// Получение двоичного логарифма числа.
        /// </summary>
        /// <param name="value">Целое число.</param>
        /// <returns>Двоичный логарифм.</returns>
        public static int Log2(int value) {
            // Zero and negative values have no defined integer logarithm.
            if (value <= 0) {
                throw new ArgumentOutOfRangeException("value");
            }

            int result = 0;

            int temp = value;
            // This is a binary search over halves of the word. Each step narrows temp to the upper
            // part and adds that part's bit offset to the result.
            if (temp >= 0x10000) {
                temp >>= 16;
                result += 16;
            }
            if (temp >= 0x100) {
                temp >>= 8;
                result += 8;
            }
            if (temp >= 0x10) {
                temp >>= 4;
                result += 4;
            }
            if (temp >= 0x4) {
                temp >>= 2;
                result += 2;
            }

            // At this point temp is 1, 2 or 3, so temp >> 1 adds the last bit. Example: for 40 the
            // steps give 4, temp is 2, and the result is 5.
            return result + (temp >> 1);
        }

        /// <summary>
        /// Подсчет количества установленных бит в указанном значении.
        /// </summary>
        /// <param name="value">32-разрядное целое число.</param>
        /// <returns>Количество установленных бит.</returns>
        public static int BitCount(int value) {
            // This is a parallel popcount that sums bits in pairs, then in nibbles, then in bytes.
            uint result = (uint)value;
            result -= (result >> 1) & 0x55555555;
            result = (result & 0x33333333) + ((result >> 2) & 0x33333333);
            result = (result & 0x0F0F0F0F) + ((result >> 4) & 0x0F0F0F0F);
            // The byte sums are folded into the low byte. The largest count is 32, so the & 63
            // mask leaves it intact.
            result += result >> 8;
            result += result >> 16;

            return (int)(result & 63);
        }

        /// <summary>
        /// Перестановка бит в указанном значении.
        /// </summary>
        /// <param name="value">32-разрядное целое число.</param>
        /// <returns>Целое число с перестановленными битами.</returns>
        public static int ReverseBits(int value) {
            uint result = (uint)value;
            // Bits are swapped at widths of 1, 2, 4 and 8, then the two halves are swapped, which
            // mirrors all 32 bits.
            result = ((result & 0x55555555) << 1) | ((result >> 1) & 0x55555555);
            result = ((result & 0x33333333) << 2) | ((result >> 2) & 0x33333333);
            result = ((result & 0x0F0F0F0F) << 4) | ((result >> 4) & 0x0F0F0F0F);
            result = ((result & 0x00FF00FF) << 8) | ((result >> 8) & 0x00FF00FF);
            result = (result << 16) | (result >> 16);

            return (int)result;
        }

        /// <summary>
        /// Получение маски первого бита в указанном значении.
        /// </summary>
        /// <param name="value">32-разрядное целое число.</param>
        /// <returns>Маска первого бита.</returns>
        public static int FirstBitMask(int value) {
            // In two's complement, -value flips every bit above the lowest set bit, so only that
            // bit survives the AND. For example, 12 gives 4. Zero gives 0.
            return value & (-value);
        }

        /// <summary>
        /// Получение индекса первого бита в указанном значении.
        /// </summary>
        /// <param name="value">32-разрядное целое число.</param>
        /// <returns>Индекс первого бита.</returns>
        public static int FirstBitIndex(int value) {
            // Zero has no set bit. Without this check, BitCount(-1) would return 32.
            if (value == 0) {
                return -1;
            }

            // The mask minus 1 sets exactly the bits below it, so their count is the index.
            // Example: mask 8 gives 7, whose count is 3.
            return BitCount(FirstBitMask(value) - 1);
        }

        /// <summary>
        /// Получение маски последнего бита в указанном значении.
        /// </summary>
        /// <param name="value">32-разрядное целое число.</param>
        /// <returns>Маска последнего бита.</returns>
        public static int LastBitMask(int value) {
            // The highest bit is found by mirroring the word, taking its lowest bit, and mirroring
            // back.
            return ReverseBits(FirstBitMask(ReverseBits(value)));
        }

        /// <summary>
        /// Получение индекса последнего бита в указанном значении.
        /// </summary>
        /// <param name="value">32-разрядное целое число.</param>
        /// <returns>Индекс последнего бита.</returns>
        public static int LastBitIndex(int value) {
            if (value == 0) {
                return -1;
            }

            // The lowest index in the mirrored word is counted from the other end. Example: value
            // 8 mirrors to bit 28, and 31 - 28 gives 3.
            return 31 - BitCount(FirstBitMask(ReverseBits(value)) - 1);
        }

        /// <summary>
        /// Перечисление всех возможных комбинаций значений, сформированных на основе заданных битов.
        /// </summary>
        /// <param name="bits">Маска возможных бит.</param>
        /// <returns>Перечисление комбинаций.</returns>
        public static IEnumerable<int> BitCombinations(this int bits) {
            int value = 0;
            // Adding -bits fills the bits outside the mask with carries, so the AND steps through
            // the subsets of the mask in increasing order. Example: mask 5 yields 0, 1, 4 and 5.
            int increment = -bits;

            // Первая комбинация - значение по умолчанию (все биты равны 0).
            // Перечисление завершается после комбинации, совпадающей с маской.
            // Добавление битов увеличения и логическая операция AND с маской дают следующую комбинацию.
            while (true) {
                yield return value;
                // The loop stops after the full mask. A mask of 0 yields only 0.
                if (value == bits) {
                    break;
                }
                // Adding -bits and masking moves the enumeration to the next subset.
                value = (value + increment) & bits;
            }
        }

        /// <summary>
        /// Вычисление индекса комбинации заданных битов.
        /// </summary>
        /// <param name="bits">Биты, составляющие часть комбинации.</param>
        /// <param name="combination">Комбинация указанных бит.</param>
        /// <returns>Индекс комбинации заданных битов.</returns>
        public static int BitCombinationIndex(this int bits, int combination) {
            int index = 0;
            int indexBit = 1;

            // Пока не прочитан последний бит
            //      Перейти к следующему биту, исключив предыдущий из маски для получения позиции бита
            //      Если предыдущий бит установлен - установить текущий бит
            //      Переход к следующему биту

            while (bits != 0) {
                // Each mask bit, taken lowest first, maps to the next bit of the index. Bits of
                // combination that are outside the mask are ignored.
                int bit = FirstBitMask(bits);

                if ((combination & bit) != 0) {
                    index |= indexBit;
                }
                indexBit <<= 1;
                // Clearing the processed bit ensures the loop ends after one pass per set bit.
                bits ^= bit;
            }

            return index;
        }
        #endregion

        #region Вещественные числа

        /// <summary>
        /// Знак десятичного числа.
        /// </summary>
        /// <param name="value">32-разрядное знаковое целое.</param>
        /// <returns>-1 - для отрицательных чисел, 0 - для нулевого значения и 1 - для положительных чисел.</returns>
        public static int Sign(int value) {
            // value >> 31 is -1 for negatives. The long negation gives -1 >> 63 for positives
            // without overflowing at int.MinValue. Together they yield -1, 0 or 1.
            return (value >> 31) - (int)((-(long)value) >> 63);
        }

        /// <summary>
        /// Возведение десятичного числа в указанную степень.
        /// </summary>
        /// <param name="value">Вещественное число.</param>
        /// <param name="power">Показатель степени.</param>
        /// <returns>Десятичное число, возведенное в указанную степень.</returns>
        public static decimal Pow(decimal value, int power) {
            decimal result = decimal.One;
            decimal current = value;

            // Exponentiation by squaring does about log2(|power|) multiplications. Math.Abs throws
            // OverflowException for int.MinValue.
            for (int remaining = Math.Abs(power); remaining != 0; remaining >>= 1) {
                if ((remaining & 1) != 0) {
                    result *= current;
                }
                current *= current;
            }

            if (power < 0) {
                // A negative power inverts the result. A zero value then makes the decimal
                // division throw.
                result = decimal.One / result;
            }

            return result;
        }

        /// <summary>
        /// Возведение вещественного числа в указанную степень.
        /// </summary>
        /// <param name="value">Вещественное число.</param>
        /// <param name="power">Показатель степени.</param>
        /// <returns>Вещественное число, возведенное в указанную степень.</returns>
        public static double Pow(double value, int power) {
            double result = 1.0;
            double current = value;

            // This is the same squaring loop as the decimal overload. Math.Abs throws for
            // int.MinValue.
            for (int remaining = Math.Abs(power); remaining != 0; remaining >>= 1) {
                if ((remaining & 1) != 0) {
                    result *= current;
                }
                current *= current;
            }

            if (power < 0) {
                // A zero value raised to a negative power gives infinity here instead of throwing.
                result = 1.0 / result;
            }

            return result;
        }

        /// <summary>
        /// Определение точности фиксированного вещественного числа.
        /// </summary>
        /// <param name="value">Фиксированная десятичная точность.</param>
        /// <returns>Точность указанного десятичного числа.</returns>
        public static int GetPrecision(decimal value) {
            int result = 0;

            // The loop keeps only the fractional part and shifts it left one digit per pass,
            // counting until nothing is left. Example: 1.25 counts 2.
            for (decimal tail = value; (tail %= decimal.One) != decimal.Zero; tail *= new decimal(10)) {
                result++;
            }

            return result;
        }

        #endregion

        #region Простые числа

        /// <summary>
        /// Поиск простого числа не меньше, чем минимальное значение.
        /// </summary>
        /// <param name="minValue">Минимальное значения.</param>
        /// <returns>Искомое простое число.</returns>
        public static int FindPrime(int minValue) {
            // The small primes are handled directly because the search below starts at divisor 5
            // and walks the 6k±1 candidates.
            if (minValue < 7) {
                if (minValue < 3) {
                    return 2;
                }
                if (minValue < 5) {
                    return 3;
                }
                return minValue < 6 ? 5 : 7;
            }

            // 2 * 3 = 6
            // 1, 5, 7, 11, 13, 17, 19, 23, 25, 29
            // Определение начального смещения и шага
            int value = minValue % 6;
            int step;
            if (value <= 1) {
                value = 1 - value;
                step = 4;
            }
            else {
                value = 5 - value;
                step = 2;
            }

            // Если не будет переполнения
            if (minValue <= unchecked(int.MaxValue - value)) {
                // minValue is at least 7 here, so the offset is non-negative.
                int number = minValue + value;

                // Определение целой части квадратного корня числа
                int sqrt = (int)Math.Sqrt(number);
                // sqrtPow and order let the root be advanced incrementally, since (s+1)^2 equals
                // s^2 + 2s + 1.
                int sqrtPow = sqrt * sqrt;

                // Определение необходимого количества проверок
                int order = 2 * sqrt + 1;

                // Цикл проверки минимального значения на простоту.
                while (true) {
                    bool divided = false;
                    int divider = 5;
                    int divStep = 2;

                    // Проверка делимости числа на простые множители (2 или 3 отсекаются предыдущим алгоритмом)
                    // В связи с этим наименьший простой делитель: 5
                    while (divider <= sqrt) {
                        if ((number % divider) == 0) {
                            divided = true;
                            break;
                        }
                        divider += divStep;
                        // The divisors follow 5, 7, 11, 13 and so on, the same 6k±1 pattern as the
                        // candidates.
                        divStep = (divStep == 2) ? 4 : 2;
                    }

                    // Вернуть значение, если число не делится ни на одно простое число.
                    if (!divided) {
                        return number;
                    }

                    // Выход из цикла, если очередное приращение приведет к переполнению
                    if (number > int.MaxValue - step) {
                        break;
                    }

                    // Применение шага в цикле для получения следующего минимального простого числа.
                    number += step;
                    // The step alternates between 2 and 4 so the candidate stays on 6k±1.
                    step = step == 4 ? 2 : 4;

                    // Если шаг больше или равен удвоенному значению корня с учетом поправки, увеличить корень на 1
                    if ((number - sqrtPow) >= order) {
                        sqrt++;
                        sqrtPow += order;
                        order += 2;
                    }
                }
            }

            // Если значение не будет найдено до момента переполнения.
            return -1;
        }
        #endregion

        #region Операторы

        /// <summary>
        /// Логическая операция сложения.
        /// </summary>
        /// <param name="target">Операнд 1.</param>
        /// <param name="value">Операнд 2.</param>
        public static int? Add(this int? target, int? value) {
            // A null operand is treated as absent, not as propagating. Only two nulls give null.
            // The addition is unchecked, so int overflow wraps.
            return target == null ? value : value == null ? target : target.GetValueOrDefault() + value.GetValueOrDefault();
        }

        /// <summary>
        /// Логическая операция сложения.
        /// </summary>
        /// <param name="target">Операнд 1.</param>
        /// <param name="value">Операнд 2.</param>

        public static long? Add(this long? target, long? value) {
            // This has the same null rule as the int overload. The long addition wraps on
            // overflow.
            return target == null ? value : value == null ? target : target.GetValueOrDefault() + value.GetValueOrDefault();
        }

        /// <summary>
        /// Логическая операция сложения.
        /// </summary>
        /// <param name="target">Операнд 1.</param>
        /// <param name="value">Операнд 2.</param>

        public static float? Add(this float? target, float? value) {
            // This has the same null rule as the int overload.
            return target == null ? value : value == null ? target : target.GetValueOrDefault() + value.GetValueOrDefault();
        }

        /// <summary>
        /// Логическая операция сложения.
        /// </summary>
        /// <param name="target">Операнд 1.</param>
        /// <param name="value">Операнд 2.</param>

        public static double? Add(this double? target, double? value) {
            // This has the same null rule as the int overload.
            return target == null ? value : value == null ? target : target.GetValueOrDefault() + value.GetValueOrDefault();
        }

        /// <summary>
        /// Логическая операция сложения.
        /// </summary>
        /// <param name="target">Операнд 1.</param>
        /// <param name="value">Операнд 2.</param>

        public static decimal? Add(this decimal? target, decimal? value) {
            // This has the same null rule. Decimal overflow throws OverflowException.
            return target == null ? value : value == null ? target : target.GetValueOrDefault() + value.GetValueOrDefault();
        }
        #endregion
    }
}
