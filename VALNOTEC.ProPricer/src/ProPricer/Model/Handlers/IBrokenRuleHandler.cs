using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Handlers
{
    /// <summary>
    /// Receives the object whose operation failed validation, so the caller can report its broken
    /// rules.
    /// </summary>
    public interface IBrokenRuleHandler
    {
        /// <summary>
        /// Handler method called when an operation on a particular target fails validation.
        /// </summary>
        /// <param name="target">The target on which an operation failed validation.</param>
        void OnBrokenRules(BusinessObject target);
    }
}
