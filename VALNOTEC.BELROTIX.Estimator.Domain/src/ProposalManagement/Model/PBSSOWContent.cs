/*
 * Holds raw content bytes for a PBS's SOW, keyed by that id, and passes both straight to
 * ContentBase.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public class PBSSOWContent : ContentBase
    {
        public PBSSOWContent(EntityId pbsSOWId, byte[] content)
            : base(pbsSOWId, content)
        {
        }
    }
}
