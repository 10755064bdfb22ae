namespace VALNOTEC.ProPricer.Model.Handlers
{
    /// <summary>
    /// Invoked to confirm removal of burden cost actuals held at proposal level.
    /// </summary>
    public interface IClearProposalBurdenCostActualsHandler
    { 
        /// <summary>
        /// Called to handle prompts to confirm removal of proposal burden cost actuals.
        /// </summary>
        void Invoke();
    }
}
