/*
 * Persistence contract for a proposal's general info, found by proposal or by its own id through
 * an optional cache. Like the direct rate table repository, it has a query that returns accounting
 * calendar ids for a proposal and a set of conflicted ids. Writes are synchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IProposalGeneralInfoRepository : IRepository
    {
        Task<ProposalGeneralInfo> FindByAsync(EntityId proposal, IProposalGeneralInfoCache cache = null);

        Task<ProposalGeneralInfo> FindByIdAsync(EntityId id, IProposalGeneralInfoCache cache = null);

        Task<IEnumerable<EntityId>> GetUnusedAccountingCalendarIdsAsync(EntityId proposal
            , IEnumerable<EntityId> conflictedIds);

        void Create(ProposalGeneralInfo generalInfo);

        void Update(ProposalGeneralInfo generalInfo);

        void Delete(ProposalGeneralInfo generalInfo);
    }
}
