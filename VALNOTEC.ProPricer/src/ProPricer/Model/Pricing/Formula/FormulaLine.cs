using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    /// <summary>
    /// Represents a line in a formula.
    /// </summary>
    [DebuggerDisplay("Start: {Start} End: {End} Tokens: {Tokens.Count}")]
    public sealed class FormulaLine
    {
        #region Public fields

        /// <summary>
        /// The source code string.
        /// </summary>
        public readonly string Source;

        #endregion

        #region Public fields

        /// <summary>
        /// The zero-based index of this line in the source code.
        /// </summary>
        public readonly int Index;

        /// <summary>
        /// The character index at which this line begins in the source code.
        /// </summary>
        public readonly int Start;

        /// <summary>
        /// The collection of tokens in this line.
        /// </summary>
        public readonly FormulaTokenCollection Tokens;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the character index at which this line ends in the source code.
        /// </summary>
        public int End => Tokens.Count == 0 ? Start : Tokens[Tokens.Count - 1].End;

        /// <summary>
        /// Gets the length of the <see cref="Text"/> property.
        /// </summary>
        public int Length => End - Start;

        /// <summary>
        /// Gets the source text of this line.
        /// </summary>
        public string Text => Source.Substring(Start, Length);

        #endregion

        #region Construction

        internal FormulaLine(int index, string source, int start)
        {
            Index = index;
            Source = source;
            Start = start;

            Tokens = new FormulaTokenCollection();
        }

        #endregion
    }
}
