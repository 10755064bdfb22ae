/*
 * Data buffer that stores a proposal access level on top of the standard buffer fields.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class AccessTagDataBuffer : BOStandardDataBuffer
    {
        internal ProposalAccessLevel ProposalAccess;

        AccessTagDataBuffer() {}
    }
}
