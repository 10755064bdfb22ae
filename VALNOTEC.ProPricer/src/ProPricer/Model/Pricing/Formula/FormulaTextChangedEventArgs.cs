using VALNOTEC.ProPricer.Model.Pricing.Formula;

namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    /// <summary>
    /// Represents the event data for the TextChanged event of FormulaInfo.
    /// </summary>
    public sealed class FormulaTextChangedEventArgs
    {
        #region Static fields

        /// <summary>
        /// Shared instances: the args are immutable, so one object per value is reused for every
        /// event.
        /// </summary>
        internal static readonly FormulaTextChangedEventArgs Undoable =
            new FormulaTextChangedEventArgs { IsUndoable = true };

        internal static readonly FormulaTextChangedEventArgs NotUndoable =
            new FormulaTextChangedEventArgs { IsUndoable = false };

        #endregion

        #region Public properties

        /// <summary>
        /// Determines if this Text can be undone.
        /// </summary>
        public bool IsUndoable
        {
            get;
            private set;
        }

        #endregion

        #region Construction

        /// <summary>
        /// Private so only the two shared instances exist.
        /// </summary>
        private FormulaTextChangedEventArgs()
        { }

        #endregion
    }
}
