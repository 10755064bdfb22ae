namespace VALNOTEC.ProPricer.Model.Handlers
{
    /// <summary>
    /// Supplies exchange rates during currency conversion; from may be unknown, and defaultRate is
    /// the fallback rate.
    /// </summary>
    public interface ICurrencyChangeHandler
    {
        /// <summary>
        /// Provides a handler method to convert currency for any component.
        /// </summary>
        /// <param name="from">The original currency (if known)</param>
        /// <param name="to">The new currency</param>
        /// <param name="defaultRate">If applicable, the default or current rate to use if rate not found</param>
        /// <returns>the computed exchange rate</returns>
        double GetExchangeRate(Currency from, Currency to, double defaultRate);
    }
}
