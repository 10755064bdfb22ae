using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Data.Core;
using VALNOTEC.BelroTix.Model.Core.DataBuffers;
using VALNOTEC.BelroTix.Model.Core.EntityModels;
using VALNOTEC.BelroTix.Model.Core.Managers;
using System.Data;

namespace VALNOTEC.BelroTix.Model.Core.Managers
{
    using DataTable = System.Data.DataTable;
    
    /// <summary>
    /// Binds the travel rate overrides of a proposal to their collection field. The base manager
    /// does the loading and editing and reaches the collection only through these two accessors.
    /// </summary>
    internal sealed class TravelRateOverrideManager:
        BusinessEntity<Proposal, TravelRateOverrideCollection, TravelRateOverride, VALNOTEC.BelroTix.Data.Core.DTO.TravelRateOverrideData, VALNOTEC.BelroTix.Model.Core.DataBuffers.TravelRateOverrideDataBuffer, BOEditContext<VALNOTEC.BelroTix.Model.Core.DataBuffers.TravelRateOverrideDataBuffer>>.BMManager
    {
        /// <summary>
        /// Private constructor, so instances come only from the base type's own creation path.
        /// </summary>
        private TravelRateOverrideManager() { }

        protected override TravelRateOverrideCollection GetCollectionValue(Proposal parent)
        { return parent.travelRateOverrides; }
        protected override void SetCollectionValue(Proposal parent, TravelRateOverrideCollection value)
        { parent.travelRateOverrides = value; }
    }
}
