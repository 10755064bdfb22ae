using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Pricing.Formula;

namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    /// <summary>
    /// Represents a collection of FormulaToken objects.
    /// </summary>
    public sealed class FormulaTokenCollection : InternalListBase<FormulaToken>
    {
        #region Construction

        internal FormulaTokenCollection()
        {}

        #endregion

        #region Functionality

        /// <summary>
        /// Returns the index of the token at the specified character position.
        /// </summary>
        public int FindIndex(int position)
        {
            // Binary search over tokens sorted by Start; each token covers the half-open range
            // [Start, End). Tokens in a line are assumed contiguous and non-overlapping.
            int start = 0;
            int end = items.Count - 1;

            while (start <= end)
            {
                int index = MathUtils.Median(start, end);
                FormulaToken token = items[index];

                if (position < token.Start)
                {
                    end = index - 1;
                }
                else if (position >= token.End)
                {
                    start = index + 1;
                }
                else
                {
                    return index;
                }
            }

            // The position falls in no token, for example past the last token's End or in an empty
            // line.
            return -1;
        }

        #endregion

        #region Internal methods

        internal void Add(FormulaToken item)
        {
            // Bypasses the Add method to save time.
            base.AddItem(item);
        }

        internal void Clear()
        {
            // Bypasses the ClearItems method to save time.
            base.ClearItems();
        }

        /// <summary>
        /// end is exclusive, and -1 means through the end of the list. For example, RemoveRange(2)
        /// on 5 items removes indices 2 to 4.
        /// </summary>
        internal void RemoveRange(int start, int end = -1)
        {
            // Bypasses all items-updating methods to save time.
            if (end == -1)
            {
                end = items.Count;
            }

            items.RemoveRange(start, end - start);
            // Enumerators must be invalidated by hand, because items was changed directly instead
            // of through the base class.
            base.InvalidateEnumerators();
        }

        #endregion
    }
}
