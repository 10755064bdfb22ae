/*
 * Expands bracketed macros such as [Name] in a string through an IMacroProvider. Evaluate replaces
 * each macro with the provider's value for it, optionally for a source object. Format instead asks
 * the provider for the macro's name and keeps the original bracketed text wherever that name is
 * non-empty. Both go through one scanner that pairs each [ with the next ], collects output lazily
 * through Append, and returns the input unchanged when no macro was processed.
 */
using System;
using System.Text;

namespace VALNOTEC.ProPricer.General
{
    public static class MacroProcessor
    {
        private const String StartDelimiter = "[";
        private const String EndDelimiter = "]";

        /// <summary>
        /// Wraps text in the delimiters, so Name becomes [Name], the same bracketed form the
        /// scanner passes to the provider.
        /// </summary>
        public static String GetDelimitedText(String text)
        {
            return StartDelimiter + text + EndDelimiter;
        }

        public static String Evaluate(this IMacroProvider provider, String expression)
        {
            return Format(provider, expression, null, true);
        }

        public static String Evaluate(this IMacroProvider provider, String expression, Object source)
        {
            return Format(provider, expression, source, true);
        }

        public static String Format(this IMacroProvider provider, String expression)
        {
            return Format(provider, expression, null, false);
        }

        private static String Format(IMacroProvider provider, String expression, Object source, Boolean evaluate)
        {
            if (expression == null)
                return String.Empty;

            String result = null;

            StringBuilder buffer = null;

            Int32 braceStart = -1;

            Int32 prevEnd = 0;

            Boolean isEndBrace = false;

            Int32 i = 0;

            // Alternates between searching for [ and for ]. Once a [ is found only ] is sought, so
            // in [a[b] the whole [a[b] is taken as the macro.
            while (i < expression.Length && (i = expression.IndexOf(isEndBrace ? EndDelimiter : StartDelimiter, i)) >= 0)
            {
                if (braceStart < 0)
                {
                    braceStart = i;
                    isEndBrace = expression[braceStart].ToString() == StartDelimiter;
                }
                else
                {
                    Int32 length = i - braceStart + 1;

                    // An empty pair [] is not treated as a macro and stays in the output as
                    // literal text.
                    if (length != 2)
                    {
                        var macro = expression.Substring(braceStart, length);
                        var macroValue = evaluate ? provider.GetVariableValue(macro, source) : provider.GetVariableName(macro);

                        if (macroValue != null)
                        {
                            Boolean isEmpty = macroValue.Length != 0;

                            // A non-empty value copies the literal text before the macro. An empty
                            // value drops that text unless it is the first macro, so [A], [B] with
                            // B empty yields just A's value.
                            if (isEmpty || prevEnd == 0)
                            {
                                if (braceStart > prevEnd)
                                    Append(ref result, ref buffer, expression.Substring(prevEnd, braceStart - prevEnd));
                            }

                            if (isEmpty)
                                Append(ref result, ref buffer, evaluate ? macroValue : macro);
                        }

                        braceStart = -1;

                        prevEnd = i + 1;
                    }

                    braceStart = -1;

                    isEndBrace = false;
                }

                i++;
            }

            // No macro was processed (plain text, only [] or an unclosed [), so the original
            // string is returned as is.
            if (prevEnd == 0)
                return expression;

            if (prevEnd < expression.Length)
                Append(ref result, ref buffer, expression.Substring(prevEnd));

            // Nothing was appended when every piece was dropped, for example [B] with B empty, so
            // an empty string is returned.
            return buffer == null ? (result ?? String.Empty) : buffer.ToString();
        }

        /// <summary>
        /// Keeps the first piece as a plain string and creates a StringBuilder only when a second
        /// piece arrives, so a single-piece result needs no builder.
        /// </summary>
        private static void Append(ref String result, ref StringBuilder buffer, String value)
        {
            if (buffer == null)
            {
                if (result == null)
                {
                    result = value;
                    return;
                }

                buffer = new StringBuilder(result);
                result = null;
            }

            buffer.Append(value);
        }
    }
}
