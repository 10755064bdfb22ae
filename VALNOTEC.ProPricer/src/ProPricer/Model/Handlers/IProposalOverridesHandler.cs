using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Handlers
{
    /// <summary>
    /// Proposals contain a timescale and currency which, when different from the library 
    /// policies can result in overrides to the library policies.  Any library policy with an 
    /// override must have its policy source, and all overrides must be cleared when a table 
    /// is removed or it will result in exceptions down stream while persisting.
    /// </summary>
    public interface IProposalOverridesHandler
    {
        /// <summary>
        /// Called when a whole collection of overrides is cleared; clearing keeps library policies
        /// consistent for persisting.
        /// </summary>
        void OnClear(BusinessObjectCollection target);
        /// <summary>
        /// Called when a table is removed, since its overrides must be cleared too.
        /// </summary>
        void OnRemoveTable(BusinessObjectCollection target);

        /// <summary>
        /// These three clear overrides made invalid by a timescale or base currency that differs
        /// from the library.
        /// </summary>
        void ClearBurdenRateDifferentTimescale();
        void ClearRatesOnTMRateTable();
        void ClearExchangeRateDifferentBaseCurrency();

        /// <summary>
        /// Each flag names one reason an override is dropped, such as a missing policy source or
        /// different timescale.
        /// </summary>
        void OnClear(ExchangeRateOverrideCollection target, bool missingSources, 
                     bool differentTimescaleRates);

        /// <summary>
        /// Travel overrides can also be dropped for a different currency or disabled timescaled
        /// rental car rates.
        /// </summary>
        void OnClear(TravelRateOverrideCollection target, bool missingSources, 
                     bool differentCurrencies, bool differentTimescaleRates,
                     bool disabledTimescaledRentalCarRates);

        void OnClear(FactorRateOverrideCollection target, bool missingSources,
                     bool differentTimescaleRates);

    }
}
