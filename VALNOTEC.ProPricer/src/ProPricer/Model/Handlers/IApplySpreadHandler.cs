namespace VALNOTEC.ProPricer.Model.Handlers
{
    /// <summary>
    /// Callback consulted while applying a spread, to decide what happens to actuals outside the
    /// requested range.
    /// </summary>
    public interface IApplySpreadHandler
    {
        /// <summary>
        /// Determines whether applying the spread should clear actuals for periods outside the requested 
        /// range or preserve the actuals.
        /// </summary>
        /// <returns>Value indicating whether to clear or preserve actuals for periods outside the requested range.</returns>
        bool ClearOutsidePeriods();

        /// <summary>
        /// Called when the spread action will invalidate actuals and prompts to confirm removal.
        /// </summary>
        void OnBeforeRemoveActuals();
    }
}
