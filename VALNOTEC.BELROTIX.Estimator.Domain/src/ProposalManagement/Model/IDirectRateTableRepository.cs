/*
 * Persistence contract for a proposal's DirectRateTable. It has a separate lookup for the table's
 * master data. Four queries take a proposal and a set of conflicted ids and return EntityId
 * sequences for indirect pools, rate bands, resource field values and accounting calendars. Writes
 * are synchronous void calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IDirectRateTableRepository : IRepository
    {
        Task<DirectRateTable> FindByProposalAsync(EntityId proposal);

        Task<DirectRateTable> FindMasterDataByProposalAsync(EntityId proposal);

        Task<IEnumerable<EntityId>> GetUnusedIndirectPoolIdsAsync(EntityId proposal
            , IEnumerable<EntityId> conflictedIds);

        Task<IEnumerable<EntityId>> GetUnusedRateBandIdsAsync(EntityId proposal
            , IEnumerable<EntityId> conflictedIds);

        Task<IEnumerable<EntityId>> GetUnusedResourceFieldValueIdsAsync(EntityId proposal
            , IEnumerable<EntityId> conflictedIds);

        Task<IEnumerable<EntityId>> GetUnusedAccountingCalendarIdsAsync(EntityId proposal
            , IEnumerable<EntityId> conflictedIds);

        void Create(DirectRateTable table);

        void Update(DirectRateTable table);

        void Delete(DirectRateTable table);
    }
}
