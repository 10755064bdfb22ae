namespace VALNOTEC.ProPricer.Model.Handlers
{
    /// <summary>
    /// Invoked when bought actuals change so burden cost actuals can be confirmed for removal.
    /// </summary>
    public interface IClearBurdenCostActualsHandler
    {
        /// <summary>
        /// Called when bought actuals changes which will invalidate burden cost actuals and prompts to confirm removal.
        /// </summary>
        void Invoke();
    }
}
