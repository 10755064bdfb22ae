using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;


namespace VALNOTEC.Core {
    /// <summary>
    /// Предоставляет методы манипулирования текстом.
    /// </summary>
    public static class TextUtils {
        #region Константы
        /// <summary>
        /// Возврат каретки.
        /// </summary>
        private const char Cr = '\r';

        /// <summary>
        /// Перевод строки.
        /// </summary>
        private const char Lf = '\n';

        /// <summary>
        /// Набор базовых разделителей строк.
        /// </summary>
        private static readonly char[] NewLineChars = new char[] { Cr, Lf };
        #endregion

        #region Свойства расширения
        /// <summary>
        /// Возвращает длину строки.
        /// </summary>
        /// <param name="source">Строка для обработки.</param>
        /// <returns>Длина строки.</returns>
        public static int GetLength(this string source) {
            // A null string counts as length 0 instead of throwing.
            return (source != null) ? source.Length : 0;
        }

        /// <summary>
        /// Определяет, является ли указанная строка пустой.
        /// </summary>
        /// <param name="source">Строка для обработки.</param>
        /// <returns>TRUE, если значение строки равно NULL или пустая строка («»).</returns>
        public static bool IsNullOrEmpty(this string source) {
            return string.IsNullOrEmpty(source);
        }

        /// <summary>
        /// Определяет, является ли указанная строка пустой или состоит только из пробелов.
        /// </summary>
        /// <param name="source">Строка для обработки.</param>
        /// <returns>TRUE, если значение параметра строка равно NULL или <see cref="string.Empty"/> или представляет
        /// класс, производный от <see cref="string"/>, значение которого всегда является пустой строкой,
        /// либо состоит только из пробелов..</returns>
        public static bool IsNullOrWhiteSpace(this string source) {
            return string.IsNullOrWhiteSpace(source);
        }

        /// <summary>
        /// Заменяет все одиночные символы и пары символов конца строки последовательностью CR LF.
        /// </summary>
        /// <param name="source">Строка для обработки.</param>
        /// <returns>Строка, в которой все концы строк представлены последовательностью CR LF.</returns>
        public static string NormalizeNewLines(this string source) {
            // Null and empty strings are returned as the same instance.
            if (string.IsNullOrEmpty(source)) {
                return source;
            }

            StringBuilder result = null;
            int currentPos = 0;
            int foundPos = 0;
            int textLength = source.Length;
            while (foundPos < textLength) {
                // This searches for either CR or LF starting from the current scan position.
                foundPos = source.IndexOfAny(NewLineChars, foundPos);
                if (foundPos < 0) {
                    break;
                }

                int index = foundPos;
                char firstNewLineChar = source[foundPos++];
                if (foundPos < textLength) {
                    // A CR followed by LF or an LF followed by CR forms one line break.
                    if (source[foundPos] == (firstNewLineChar == Cr ? Lf : Cr)) {
                        foundPos++;
                        // An existing CRLF is already normal, so it is kept in place and the text
                        // is not copied.
                        if (firstNewLineChar == Cr) {
                            continue;
                        }
                    }
                }
                if (result == null) {
                    // The first copy reserves extra room for the CR LF insertions that are likely
                    // to follow.
                    result = new StringBuilder(textLength + (foundPos < textLength ? 100 : (index + 2 - foundPos)));
                }
                else {
                    result.EnsureCapacity(result.Length + (index - currentPos + 2));
                }
                result.Append(source, currentPos, index - currentPos);
                result.Append(Cr).Append(Lf);
                // The copy resumes after the whole break, so LF CR becomes a single CR LF.
                currentPos = foundPos;
            }
            if (result == null) {
                // When every break was already CRLF, the original string is returned without
                // allocation.
                return source;
            }
            result.Append(source, currentPos, textLength - currentPos);

            return result.ToString();
        }
        #endregion

        #region Методы расширения
        /// <summary>
        /// Добавляет указанную строку в конец текущего объекта <see cref="TextWriter"/>.
        /// </summary>
        /// <param name="target">Объект <see cref="TextWriter"/>, в котором требуется выполнить добавление.</param>
        /// <param name="value">Строка для добавления.</param>
        /// <returns>Обновленный объект <see cref="TextWriter" />.</returns>
        public static TextWriter Append(this TextWriter target, string value) {
            // A null target throws NullReferenceException.
            target.Write(value);
            return target;
        }

        /// <summary>
        /// Добавляет указанную строку и признак конца строки в конец текущего объекта <see cref="TextWriter" />.
        /// </summary>
        /// <param name="target">Объект <see cref="TextWriter"/>, в котором требуется выполнить добавление.</param>
        /// <param name="value">Строка для добавления.</param>
        /// <returns>Обновленный объект <see cref="TextWriter" />.</returns>
        public static TextWriter AppendLine(this TextWriter target, string value = "") {
            target.WriteLine(value);
            return target;
        }
        #endregion
    }
}
