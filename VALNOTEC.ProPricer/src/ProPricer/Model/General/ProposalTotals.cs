namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Represents proposal totals for the hours, cost and pricing po tables.
    /// </summary>
    public class ProposalTotals
    {
        //! Declarations !//

        public readonly Currency Currency;
	    public double Hours;
	    public double DirectCost;
	    public double Price;

        //! Class Interface Methods !//

        /// <summary>
        /// Initializes a new instance of the <see cref="ProposalTotals"/> class.
        /// </summary>
        internal ProposalTotals(Currency currency)
        {
            // The currency is fixed once here; Hours, DirectCost and Price remain writable fields
            // that start at zero.
            this.Currency = currency;
        }
    }
}
