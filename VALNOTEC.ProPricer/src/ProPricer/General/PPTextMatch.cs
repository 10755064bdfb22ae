/*
 * Supports wildcard text matching, where * stands for any run of characters and ? for exactly one.
 * CreateRegex turns such a pattern into an anchored, case-insensitive compiled regex.
 * GetPatternInfo scans a pattern and reports which kinds of characters it contains.
 */
using System;
using System.Text.RegularExpressions;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.General
{
    public static class PPTextMatch
    {
        public static Regex CreateRegex(String pattern)
        {
            if (pattern == null)
                pattern = String.Empty;

            // Escaping first makes every character literal, and then the escaped \* and \? become
            // .* and ., so ab*.txt becomes ^ab.*\.txt$. A null pattern yields ^$, which matches
            // only the empty string.
            return new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }

        public static PatternInfo GetPatternInfo(String pattern)
        {
            var info = new PatternInfo();

            Int32 length = TextUtils.GetLength(pattern);

            for (Int32 i = 0; i < length; i++)
            {
                Char c = pattern[i];

                if (c == '*')
                {
                    info.ContainsGroupWildcards = true;
                }
                else if (c == '?')
                {
                    info.ContainsSingleWildcards = true;
                }
                else
                {
                    info.ContainsNonWildcards = true;
                }

                // Stops once all three flags are set, since later characters cannot change the
                // result.
                if (info.ContainsSingleWildcards && info.ContainsGroupWildcards && info.ContainsNonWildcards)
                    break;
            }

            return info;
        }

        public struct PatternInfo
        {
            public Boolean ContainsSingleWildcards;
            public Boolean ContainsGroupWildcards;
            public Boolean ContainsNonWildcards;

            public Boolean ContainsWildcards
            {
                get { return ContainsGroupWildcards || ContainsSingleWildcards; }
            }
        }
    }
}
