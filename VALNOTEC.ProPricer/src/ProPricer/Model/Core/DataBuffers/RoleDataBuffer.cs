/*
 * Data buffer that stores a role's proposal access level with the standard buffer fields.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class RoleDataBuffer : BOStandardDataBuffer
    {
        internal ProposalAccessLevel ProposalAccess;

        RoleDataBuffer() {}
    }
}
