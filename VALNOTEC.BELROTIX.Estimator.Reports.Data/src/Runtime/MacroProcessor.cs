/*
 * Replaces "[name]" macros in a provider's expression with values the provider reads from the
 * source object. Format scans for "[" and then "]", and gathers literal text and values through
 * Append. An empty macro is dropped together with the literal text since the previous macro,
 * unless nothing was copied yet: "[A], [B]" with A = "x" and B empty gives "x".
 */
using System.Text;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    public static class MacroProcessor
    {
        /// <summary>
        /// Returns null when there is no provider or expression, and returns the expression itself
        /// when no macro was consumed.
        /// </summary>
        public static string Format(this IMacroProvider provider, object source)
        {
            if (provider == null || provider.Expression == null)
                return null;

            var format = provider.Expression;
            if (!StringUtils.IsPresent(format))
                return string.Empty; //Don't return the same instance because maybe input format will be changed

            string result = null;
            StringBuilder buffer = null;
            // macroStart is the index of the pending "[" or -1, and copiedTo is where the next
            // literal copy starts.
            var macroStart = -1;
            var copiedTo = 0;
            var isVarNameStart = false;
            // The search target alternates between "[" and "]". An unclosed "[" ends the loop and
            // stays as literal text.
            for (var searchOffset = 0; searchOffset < format.Length && (searchOffset = format.IndexOf(isVarNameStart ? "]" : "[", searchOffset)) >= 0; searchOffset++)
            {
                if (macroStart < 0)
                {
                    macroStart = searchOffset;
                    isVarNameStart = format[macroStart].ToString() == "[";
                    continue;
                }
                // For "Name: [Title]" the brackets sit at 6 and 12, so matchLength is 7 and
                // "[Title]" is looked up.
                var matchLength = searchOffset - macroStart + 1;
                // An empty "[]" is kept as literal text, and the search starts over at the next "[".
                if(matchLength != 2)
                {
                    var dispayedMacroName = format.Substring(macroStart, matchLength);
                    var value = provider.GetVariableValue(MacroProcessorUtils.RemoveDelimiters(dispayedMacroName), source);
                    if (value != null)
                    {
                        var isPresentValue = value.Length > 0;
                        if (isPresentValue || copiedTo == 0)
                        {
                            if (macroStart > copiedTo)
                                Append(ref result, ref buffer, format.Substring(copiedTo, macroStart - copiedTo));
                        }
                            
                        if (isPresentValue)
                            Append(ref result, ref buffer, value);
                    }
                    macroStart = -1;
                    copiedTo = searchOffset + 1;
                }
                macroStart = -1;
                isVarNameStart = false;
            }

            if (copiedTo == 0)
                return format; //nothing copied

            if (copiedTo < format.Length)
                Append(ref result, ref buffer, format.Substring(copiedTo));

            return buffer?.ToString() ?? result ?? string.Empty;
        }
        
        /// <summary>
        /// Holds a single piece as a plain string and creates a StringBuilder only when a second
        /// piece arrives.
        /// </summary>
        private static void Append(ref string result, ref StringBuilder buffer, string value)
        {
            if(buffer == null)
            {
                if(result == null)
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
