using System;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Pricing.Formula;

namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    /// <summary>
    /// Represents a read-only collection of FormulaError objects.
    /// </summary>
    public sealed class FormulaErrorCollection : InternalListBase<FormulaError>, INotifyChanged
    {
        #region Private fields

        private bool updating;
        private FormulaError[] oldItems;

        private bool changeSuppressed;
        private bool changed;

        #endregion

        #region Construction

        internal FormulaErrorCollection()
        {}

        #endregion

        #region Internal methods

        internal void Add(FormulaError item)
        {
            // Inserts the error at the appropriate position.
            int index = GetInsertPosition(item);
            // The list stays sorted by line, then column, so errors come out in source order.
            base.InsertItem(index, item);
        }

        #endregion

        #region Helper methods

        private int GetInsertPosition(FormulaError item)
        {
            int start = 0;
            int end = items.Count - 1;

            while (start <= end)
            {
                int index = MathUtils.Median(start, end);
                FormulaError test = items[index];

                // Using <= on equal positions puts a new error after existing ones at the same
                // spot, so insertion order is kept among ties.
                if (test.LineNumber < item.LineNumber ||
                    test.LineNumber == item.LineNumber && test.ColumnNumber <= item.ColumnNumber)
                {
                    start = index + 1;
                }
                else
                {
                    end = index - 1;
                }
            }

            // start is the first index whose error sorts after item, in the range 0..Count.
            return start;
        }

        #endregion

        #region INotifyChanged members

        private void RaiseChanged()
        {
            EventHandler eh = Changed;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Suppresses the <see cref="Changed"/> event from being raised.
        /// </summary>
        internal void SuppressChanged()
        {
            changeSuppressed = true;
        }

        /// <summary>
        /// Resumes the <see cref="Changed"/> event, and if a change has occurred while the event was
        /// suppressed, raises it immediately.
        /// </summary>
        internal void ResumeChanged()
        {
            changeSuppressed = false;

            // Nothing happened while suppressed, so no event is raised.
            if (!changed)
            {
                return;
            }

            changed = false;
            RaiseChanged();
        }

        /// <summary>
        /// Occurs when the collection is changed.
        /// </summary>
        /// <remarks>
        /// This event is only raised if there are at least one subscriber to it.
        /// </remarks>
        public event EventHandler Changed;

        /// <summary>
        /// Begins updating the collection.
        /// </summary>
        internal void BeginUpdate()
        {
            // The old contents are snapshotted only when someone is subscribed. With no
            // subscribers the comparison in EndUpdate is skipped and no event fires.
            oldItems = (Changed != null ? items.ToArray() : null);
            // Errors are rebuilt from scratch between BeginUpdate and EndUpdate.
            base.ClearItems();

            updating = true;
        }

        /// <summary>
        /// Ends updating the collection.
        /// </summary>
        internal void EndUpdate()
        {
            updating = false;

            if (oldItems == null)
            {
                return;
            }

            // Compares by content, not by reference, so reparsing into identical errors raises no
            // event.
            bool changed = !Equals(oldItems, items);
            oldItems = null;

            if (!changed)
            {
                return;
            }

            if (changeSuppressed)
            {
                // While suppressed, the change is only recorded. ResumeChanged raises it once.
                this.changed = true;
            }
            else
            {
                RaiseChanged();
            }
        }

        private static bool Equals(FormulaError[] x, DequeBuffer<FormulaError> y)
        {
            if (x.Length != y.Count)
            {
                return false;
            }

            for (int i = 0; i < x.Length; i++)
            {
                if (!Equals(x[i], y[i]))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool Equals(FormulaError x, FormulaError y)
        {
            // Lines are compared by Index, because a reparse creates new FormulaLine objects.
            return x.Line.Index == y.Line.Index &&
                x.Range.Equals(y.Range) &&
                x.Offset == y.Offset &&
                x.Description == y.Description;
        }

        #endregion
    }
}
