/*
 * Storage contract for a proposal's TravelRateTable, offering a regular lookup and a master-data
 * lookup by proposal id, queries for unused resource and field-value ids, and synchronous writes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface ITravelRateTableRepository : IRepository
    {
        Task<TravelRateTable> FindByProposalAsync(EntityId proposal);
        Task<TravelRateTable> FindMasterDataByProposalAsync(EntityId proposal);
        /// <summary>
        /// Unlike the GetUnused methods of IResourceAliasRepository, these two take no sourceId
        /// argument.
        /// </summary>
        Task<IEnumerable<EntityId>> GetUnusedResourceIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds);
        Task<IEnumerable<EntityId>> GetUnusedResourceFieldValueIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds);
        void Create(TravelRateTable table);
        void Update(TravelRateTable table);
        void Delete(TravelRateTable table);
    }
}
