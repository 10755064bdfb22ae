/*
 * Connects TravelRateOverride entities to their owning Proposal. The generic BMManager base
 * reaches Proposal.travelRateOverrides through the getter and setter below and uses a plain
 * BOEditContext for edits.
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
    
    internal sealed class TravelRateOverrideManager:
        BusinessEntity<Proposal, TravelRateOverrideCollection, TravelRateOverride, VALNOTEC.ProPricer.Data.Core.DTO.TravelRateOverrideData, VALNOTEC.ProPricer.Model.Core.DataBuffers.TravelRateOverrideDataBuffer, BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.TravelRateOverrideDataBuffer>>.BMManager
    {
        /// <summary>
        /// Private, so no outside code can construct it with new.
        /// </summary>
        private TravelRateOverrideManager() { }

        protected override TravelRateOverrideCollection GetCollectionValue(Proposal parent)
        { return parent.travelRateOverrides; }
        protected override void SetCollectionValue(Proposal parent, TravelRateOverrideCollection value)
        { parent.travelRateOverrides = value; }
    }
}
