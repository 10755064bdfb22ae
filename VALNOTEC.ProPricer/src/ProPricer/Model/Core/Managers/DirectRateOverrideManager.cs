/*
 * Ties DirectRateOverride entities to their owning Proposal. The generic BMManager base touches
 * Proposal.directRateOverrides through the getter and setter overrides and edits rows with a plain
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
    
    internal sealed class DirectRateOverrideManager:
        BusinessEntity<Proposal, DirectRateOverrideCollection, DirectRateOverride, VALNOTEC.ProPricer.Data.Core.DTO.DirectRateOverrideData, VALNOTEC.ProPricer.Model.Core.DataBuffers.DirectRateOverrideDataBuffer, BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.DirectRateOverrideDataBuffer>>.BMManager
    {
        /// <summary>
        /// Private constructor, so other code cannot create this manager with new.
        /// </summary>
        private DirectRateOverrideManager() { }

        protected override DirectRateOverrideCollection GetCollectionValue(Proposal parent)
        { return parent.directRateOverrides; }
        /// <summary>
        /// Assigns a whole new collection reference to the Proposal rather than altering the old
        /// one.
        /// </summary>
        protected override void SetCollectionValue(Proposal parent, DirectRateOverrideCollection value)
        { parent.directRateOverrides = value; }
    }
}
