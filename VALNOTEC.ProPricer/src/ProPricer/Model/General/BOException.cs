using VALNOTEC.ProPricer.General;


namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// The base exception that is thrown when an undesired operation occurs 
    /// on the business object, specified by the business object it occurs on and optional
    /// additional information.
    /// </summary>
    public class BOException :
        ProPricerException
    {
        /// <summary>
        /// This records the component the failure belongs to. Derived exceptions add their own
        /// detail.
        /// </summary>
        private IBOComponent component;

        internal BOException(IBOComponent component, string message)
            : this(component, message, null)
        {
        }

        internal BOException(IBOComponent component, string message, System.Exception innerException)
            : base(message, innerException)
        {
            this.component = component;
        }

        /// <summary>
        /// Gets the bussiness object's component where reported operation occurs on
        /// </summary>
        public IBOComponent Component
        {
            get { return this.component; }
        }
    }

    public sealed class BOBrokenRulesException :
        BOException
    {
        private BOBrokenRuleCollection brokenRules;

        /// <summary>
        /// The message is null, so the base exception supplies its default text. The detail is
        /// carried by BrokenRules.
        /// </summary>
        internal BOBrokenRulesException(IBOComponent component, BOBrokenRuleCollection brokenRules)
            : base(component, null, null)
        {
            this.brokenRules = brokenRules;
        }

        public BOBrokenRuleCollection BrokenRules
        {
            get { return this.brokenRules; }
        }
    }
}
