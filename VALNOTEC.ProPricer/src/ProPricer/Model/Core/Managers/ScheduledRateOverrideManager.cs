using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using System.Data;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    
    /// <summary>
    /// Binds the scheduled rate overrides of a proposal to their collection field. The base manager
    /// does the loading and editing and reaches the collection only through these two accessors.
    /// </summary>
    internal sealed class ScheduledRateOverrideManager:
        BusinessEntity<Proposal, ScheduledRateOverrideCollection, ScheduledRateOverride, VALNOTEC.ProPricer.Data.Core.DTO.ScheduledRateOverrideData, VALNOTEC.ProPricer.Model.Core.DataBuffers.ScheduledRateOverrideDataBuffer, BOEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.ScheduledRateOverrideDataBuffer>>.BMManager
    {
        /// <summary>
        /// Private constructor, so instances come only from the base type's own creation path.
        /// </summary>
        private ScheduledRateOverrideManager() { }

        protected override ScheduledRateOverrideCollection GetCollectionValue(Proposal parent)
        { return parent.scheduledRateOverrides; }
        protected override void SetCollectionValue(Proposal parent, ScheduledRateOverrideCollection value)
        { parent.scheduledRateOverrides = value; }
    }
}
