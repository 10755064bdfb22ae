/*
 * Clears the proposal's burden, direct and band rate overrides when any of the three lists is
 * non-empty. Before clearing, it hands the direct rate overrides to an overrides handler from the
 * edit context, if one is registered.
 */
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using System.ServiceModel;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Operations;


namespace VALNOTEC.ProPricer.Model
{
    partial class Proposal
    {
        private static partial class RemoveOverridesHelper
        {
            public static void RemoveDirectRateReleatedOverrides(Proposal proposal)
            {
                if (proposal.DirectRateOverrides.Count > 0
                    || proposal.BandRateOverrides.Count > 0
                    || proposal.BurdenRateOverrides.Count > 0
                    )
                {
                    Handlers.IProposalOverridesHandler overridesHandler = proposal.EditContext.GetService<Handlers.IProposalOverridesHandler>();

                    // The handler is optional. Without one, the overrides are still removed.
                    if (overridesHandler != null)
                        overridesHandler.OnRemoveTable(proposal.DirectRateOverrides);

                    RemoveBurdenRateOverrides(proposal);
                    RemoveDirectRateOverrides(proposal);
                    RemoveBandRateOverrides(proposal);
                }
            }
        }
    }
}
