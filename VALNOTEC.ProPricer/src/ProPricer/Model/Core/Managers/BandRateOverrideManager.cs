/*
 * Connects band rate overrides to their proposal for the generic business entity manager, which
 * does the loading and editing. This class only reads and replaces the proposal's
 * bandRateOverrides field through its two overrides.
 */
using VALNOTEC.Core ;
using VALNOTEC.ProPricer ;
using VALNOTEC.ProPricer.Model ;
using VALNOTEC.ProPricer.Model.Core ;
using VALNOTEC.ProPricer.Model.Core.EntityModels ;
using VALNOTEC.ProPricer.Model.Core.DataBuffers ;
using VALNOTEC.ProPricer.Model.Core.EditContexts ;
using VALNOTEC.ProPricer.Data ;
using VALNOTEC.ProPricer.Data.Core ;
using VALNOTEC.ProPricer.Data.Core.DTO ;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand ;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    /// <summary>
    /// Manages the band rate overrides of a proposal. It stores them in the proposal's
    /// bandRateOverrides collection.
    /// </summary>
    internal sealed class BandRateOverrideManager : BusinessEntity<Proposal, BandRateOverrideCollection, BandRateOverride, BandRateOverrideData, BandRateOverrideDataBuffer, BOEditContext<BandRateOverrideDataBuffer>>.BMManager
    {
        /// <summary>
        /// Private, so other classes cannot construct this manager with new.
        /// </summary>
        private BandRateOverrideManager()
        {
        }

        protected override BandRateOverrideCollection GetCollectionValue(Proposal parent)
        {
            return parent.bandRateOverrides;
        }

        protected override void SetCollectionValue(Proposal parent, BandRateOverrideCollection value)
        {
            // Replaces the field outright; the previous collection is not disposed or cleared
            // here.
            parent.bandRateOverrides = value;
        }
    }
}
