/*
 * Binds FactorRateOverride entities to their parent Proposal for the generic BMManager base, which
 * finds and replaces Proposal.factorRateOverrides through these two overrides. Edits use a plain
 * BOEditContext.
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
    
    internal sealed class FactorRateOverrideManager:
        BusinessEntity<Proposal, FactorRateOverrideCollection, FactorRateOverride, VALNOTEC.ProPricer.Data.Core.DTO.FactorRateOverrideData, VALNOTEC.ProPricer.Model.Core.DataBuffers.FactorRateOverrideDataBuffer, BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.FactorRateOverrideDataBuffer>>.BMManager
    {
        /// <summary>
        /// Private constructor, so this manager cannot be created with new from outside the class.
        /// </summary>
        private FactorRateOverrideManager() { }

        protected override FactorRateOverrideCollection GetCollectionValue(Proposal parent)
        { return parent.factorRateOverrides; }
        protected override void SetCollectionValue(Proposal parent, FactorRateOverrideCollection value)
        { parent.factorRateOverrides = value; }
    }
}
