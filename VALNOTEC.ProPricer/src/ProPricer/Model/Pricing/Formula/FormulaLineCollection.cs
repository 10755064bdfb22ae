/*
 * Holds a formula's lines in the order they are added, numbering each new line with its position
 * in the collection.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Pricing.Formula;

namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    /// <summary>
    /// Represents a collection of FormulaLine objects.
    /// </summary>
    public sealed class FormulaLineCollection : InternalListBase<FormulaLine>
    {
        #region Construction

        internal FormulaLineCollection()
        {}

        #endregion

        #region Internal methods

        internal FormulaLine Add(string source, int start)
        {
            // Lines are numbered by the current count, so indexes run 0, 1, 2… only when Clear
            // comes before the first Add.
            var line = new FormulaLine(items.Count, source, start);
            base.AddItem(line);
            return line;
        }

        /// <summary>
        /// Empties the collection, so numbering starts again at zero.
        /// </summary>
        internal void Clear()
        {
            // Bypasses the ClearItems method to save time.
            base.ClearItems();
        }

        #endregion
    }
}
