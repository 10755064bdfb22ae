using System;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Pricing.Formula;

namespace VALNOTEC.ProPricer.Model.Pricing.Formula.Core
{
    /// <summary>
    /// Provides basic information about a token.
    /// It has to have default constructor because it is used as structure member.
    /// </summary>
    internal struct TokenInfo
    {
        public readonly FormulaLine Line;
        public readonly int Index;

        internal TokenInfo(FormulaLine line, int index)
        {
            Line = line;
            Index = index;
        }

        /// <summary>
        /// Index may equal Tokens.Count and mean "end of line". Token must not be read in that
        /// case.
        /// </summary>
        public Boolean IsEndOfLine => Index == Line.Tokens.Count;

        /// <summary>
        /// Determines if the source code for this token is at the end of statement,
        /// i.e. IsEndOfLine or IsComment.
        /// </summary>
        public Boolean IsEndOfStatement => IsEndOfLine || Token.IsComment;

        public FormulaToken Token => Line.Tokens[Index];

        public IndexRange Range
        {
            get
            {
                int
                    start,
                    end;

                if (IsEndOfLine)
                {
                    // The end-of-line range is zero-width at the line's length, so errors there
                    // point just past the last token.
                    start = end = (Line.End - Line.Start);
                }
                else
                {
                    FormulaToken token = Token;

                    // The range is line-relative, matching FormulaError.Range.
                    start = (token.Start - Line.Start);
                    end = start + token.Length;
                }

                return new IndexRange(start, end);
            }
        }
    }
}
