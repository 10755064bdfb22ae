/*
 * Connects ExchangeRateOverride entities to their owning Proposal. The BMManager base works on
 * Proposal.exchangeRateOverrides through the get and set overrides below and edits rows through a
 * plain BOEditContext.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using System.Data;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    
    internal sealed class ExchangeRateOverrideManager:
        BusinessEntity<Proposal, ExchangeRateOverrideCollection, ExchangeRateOverride, VALNOTEC.ProPricer.Data.Core.DTO.ExchangeRateOverrideData, VALNOTEC.ProPricer.Model.Core.DataBuffers.ExchangeRateOverrideDataBuffer, BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.ExchangeRateOverrideDataBuffer>>.BMManager
    {
        private ExchangeRateOverrideManager() { }

        protected override ExchangeRateOverrideCollection GetCollectionValue(Proposal parent)
        { return parent.exchangeRateOverrides; }
        /// <summary>
        /// Swaps in a whole new collection reference on the Proposal rather than changing the
        /// existing one's contents.
        /// </summary>
        protected override void SetCollectionValue(Proposal parent, ExchangeRateOverrideCollection value)
        { parent.exchangeRateOverrides = value; }
    }
}
