/*
 * Connects BurdenRateOverride entities to their owning Proposal for the generic BMManager base.
 * The base gets and sets the Proposal's burdenRateOverrides collection through the two overrides
 * here and uses a plain BOEditContext for edits.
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
    
    internal sealed class BurdenRateOverrideManager:
        BusinessEntity<Proposal, BurdenRateOverrideCollection, BurdenRateOverride, VALNOTEC.ProPricer.Data.Core.DTO.BurdenRateOverrideData, VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenRateOverrideDataBuffer, BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.BurdenRateOverrideDataBuffer>>.BMManager
    {
        private BurdenRateOverrideManager() { }

        protected override BurdenRateOverrideCollection GetCollectionValue(Proposal parent)
        { return parent.burdenRateOverrides; }
        /// <summary>
        /// Lets the base put a new collection instance onto the Proposal, replacing the reference
        /// rather than changing its contents.
        /// </summary>
        protected override void SetCollectionValue(Proposal parent, BurdenRateOverrideCollection value)
        { parent.burdenRateOverrides = value; }
    }
}
