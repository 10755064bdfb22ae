/*
 * Declares one synchronous sync step for a proposal, from source data onto current data.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface ISyncDataStrategy
    {
        void Sync(EntityId proposal, SyncSourceData source, SyncCurrentData current);
    }
}
