using System;
using System.ComponentModel;
using System.Diagnostics;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Pricing.Formula;

namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    /// <summary>
    /// Represents an error in a formula.
    /// </summary>
    [DebuggerDisplay("[Line {LineNumber} Col {ColumnNumber}]: {Description}")]
    public sealed class FormulaError
    {
        #region Internal fields

        /// <summary>
        /// The line where the error is located.
        /// </summary>
        public readonly FormulaLine Line;

        /// <summary>
        /// The range of characters to highlight, with respect to the start of the line.
        /// </summary>
        public readonly IndexRange Range;

        /// <summary>
        /// The character offset in which to place the cursor, with respect to Range.Start.
        /// </summary>
        public readonly int Offset;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the description of this error.
        /// </summary>
        public string Description
        {
            get;
            private set;
        }

        /// <summary>
        /// The range of characters to highlight, with respect to the start of the formula.
        /// </summary>
        [Browsable(false)]
        public IndexRange SourceRange => new IndexRange(Range.Start + Line.Start, Range.End + Line.Start);

        #endregion

        #region Public properties

        /// <summary>
        /// The line number in which the error occurred.
        /// </summary>
        public int LineNumber => Line.Index + 1;

        /// <summary>
        /// The 1-based column number in which the error occurred.
        /// </summary>
        public int ColumnNumber => Range.Start + Offset + 1;

        #endregion

        #region Construction

        internal FormulaError(string description, FormulaLine line, IndexRange range, int offset = -1)
        {
            Description = description;
            Line = line;
            Range = range;
            // A negative offset places the cursor at range.End, expressed relative to
            // Range.Start.
            Offset = offset >= 0 ? offset : range.End - range.Start;
        }

        #endregion
    }
}
