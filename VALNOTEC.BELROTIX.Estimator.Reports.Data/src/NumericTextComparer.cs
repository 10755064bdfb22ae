/*
 * Orders strings in natural order. Each string is split at dots into levels, and each level into
 * runs of digits or non-digits, which are compared run by run. Compare moves two CompareData
 * cursors in step: DetermineLevel once per level, then DetermineType and DetermineToken once per
 * run, with Start moved past each run and each dot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data
{
    public sealed class NumericTextComparer : IComparer<string>, IComparer<object>, IComparer
    {
        public static readonly NumericTextComparer Instance = new NumericTextComparer();

        /// <summary>
        /// Mutable cursor over one string: LevelLength counts what is left of the current level,
        /// and Length counts what lies after it, dot included.
        /// </summary>
        private struct CompareData
        {
            public string Text;
            public int Start;
            public int Length;

            public int LevelLength;

            public int TokenStart;
            public int TokenLength;

            public bool IsNumeric;

            public CompareData(string source)
            {
                this = default(CompareData);
                Text = source;
                Length = source.Length;
            }

            /// <summary>
            /// For "12.a" with Start 0, LevelLength becomes 2 and Length drops from 4 to 2, which
            /// keeps the dot for Compare to skip.
            /// </summary>
            public void DetermineLevel()
            {
                var index = Text.IndexOf('.', Start, Length);
                LevelLength = index < 0 ? Length : index - Start;
                Length -= LevelLength;
            }

            public void DetermineType()
            {
                IsNumeric = char.IsDigit(Text, Start);
            }

            /// <summary>
            /// Consumes one run of the current type and reduces LevelLength. The LevelLength test
            /// comes first, so the digit test never reads past the level.
            /// </summary>
            public void DetermineToken()
            {
                TokenStart = Start;
                TokenLength = 0;
                for (var i = TokenStart; LevelLength != 0 && (char.IsDigit(Text, i) == IsNumeric); i++)
                {
                    TokenLength++;
                    LevelLength--;
                }

                if (IsNumeric)
                {
                    // Leading zeros are dropped but one digit is kept, so "000" becomes "0". Start
                    // stays put so that Compare can count the zeros.
                    while (TokenLength > 1 && Text[TokenStart] == '0')
                    {
                        TokenLength--;
                        TokenStart++;
                    }
                }
            }
        }

        private NumericTextComparer()
        {
        }
        /// <summary>
        /// Both object overloads cast to string, so an argument that is not a string throws
        /// InvalidCastException.
        /// </summary>
        int IComparer<object>.Compare(object x, object y) => Compare((string)x, (string)y);
        int IComparer.Compare(object x, object y) => Compare((string)x, (string)y);

        public int Compare(string s1, string s2)
        {
            // Null sorts before any string, and two nulls are equal.
            if (s1 == null)
            {
                if (s2 != null)
                    return -1;
                return 0;
            }
            if (s2 == null)
                return 1;


            var ld1 = new CompareData(s1);
            var ld2 = new CompareData(s2);
            var compareInfo = CultureInfo.CurrentCulture.CompareInfo;
            while (ld1.Length != 0 && ld2.Length != 0)
            {
                ld1.DetermineLevel();
                ld2.DetermineLevel();
                while (ld1.LevelLength != 0 && ld2.LevelLength != 0)
                {
                    ld1.DetermineType();
                    ld2.DetermineType();

                    // When a digit run meets a text run, the rest of both levels decides, compared
                    // by culture and ignoring case.
                    if (ld1.IsNumeric != ld2.IsNumeric)
                        return compareInfo.Compare(ld1.Text, ld1.Start, ld1.LevelLength, ld2.Text, ld2.Start, ld2.LevelLength, CompareOptions.IgnoreCase);

                    ld1.DetermineToken();
                    ld2.DetermineToken();

                    int r;
                    if (ld1.IsNumeric)
                    {
                        // Once zeros are stripped, a longer digit run is a larger number: "9"
                        // sorts before "10".
                        if (ld1.TokenLength != ld2.TokenLength)
                            return ld1.TokenLength < ld2.TokenLength ? -1 : 1;
                        r = string.CompareOrdinal(ld1.Text, ld1.TokenStart, ld2.Text, ld2.TokenStart, ld1.TokenLength);
                        // If the values are equal, the run with more leading zeros sorts first, so
                        // "007" comes before "7".
                        if(r == 0)
                            r = (ld2.TokenStart - ld2.Start).CompareTo(ld1.TokenStart - ld1.Start);
                    }
                    else
                    {
                        r = compareInfo.Compare(ld1.Text, ld1.TokenStart, ld1.TokenLength, ld2.Text, ld2.TokenStart, ld2.TokenLength, CompareOptions.IgnoreCase);
                    }
                    
                    if (r != 0)
                        return r;

                    ld1.Start = ld1.TokenStart + ld1.TokenLength;
                    ld2.Start = ld2.TokenStart + ld2.TokenLength;
                }
                // One level ran out of runs first, and the shorter level sorts first: "a1"
                // precedes "a1b".
                if (ld1.LevelLength != ld2.LevelLength)
                    return ld1.LevelLength < ld2.LevelLength ? -1 : 1;

                if(ld1.Length == 0 || ld2.Length == 0)
                    break;

                ld1.Start++;
                ld2.Start++;
                ld1.Length--;
                ld2.Length--;
            }
            // Fewer remaining characters sort first, so "1.2" precedes "1.2.3" and an empty string
            // precedes any non-empty one.
            return ld1.Length.CompareTo(ld2.Length);
        }
    }
}
