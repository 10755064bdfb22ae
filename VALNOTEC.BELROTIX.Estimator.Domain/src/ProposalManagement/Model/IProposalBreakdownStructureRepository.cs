/*
 * Persistence contract for proposal breakdown structure elements, built on both the plain and the
 * generic repository bases. It checks names and membership within a proposal and tests whether one
 * element is a child of another. It looks elements up by id, name, proposal or parent, optionally
 * through a caller-owned cache, and writes them singly or in batches.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IProposalBreakdownStructureRepository : IRepository, IRepository<ProposalBreakdownStructure>
    {
        Task<bool> ExistsAsync(EntityId proposal, ElementName name);

        Task<bool> ExistsAsync(EntityId proposal, EntityId element);

        Task<bool> IsChildAsync(ProposalBreakdownStructure element, ProposalBreakdownStructure parent);

        Task<bool> CanRenameAsync(EntityId proposal, EntityId element, ElementName name);

        /// <summary>
        /// FindByAsync needs a cache argument, while the other finders default it to null.
        /// </summary>
        Task<ProposalBreakdownStructure> FindByAsync(EntityId id, IProposalBreakdownStructureCache cache);

        Task<ProposalBreakdownStructure> FindByNameAsync(EntityId proposal, ElementName name, IProposalBreakdownStructureCache cache = null);

        Task<IEnumerable<ProposalBreakdownStructure>> FindAllAsync(EntityId proposal, IProposalBreakdownStructureCache cache = null);

        Task<IEnumerable<ProposalBreakdownStructure>> FindByParent(EntityId proposal, EntityId parentId, IProposalBreakdownStructureCache cache = null);

        Task<bool> HasEstimateData(EntityId element);

        System.Threading.Tasks.Task CreateAsync(ProposalBreakdownStructure element);

        System.Threading.Tasks.Task CreateBatchAsync(IEnumerable<ProposalBreakdownStructure> elements);

        System.Threading.Tasks.Task UpdateAsync(ProposalBreakdownStructure element);

        /// <summary>
        /// CopyAsync copies the source element under a new id, parent, name and description. Its
        /// five flags choose whether children, tasks, resources, trips and estimates come along,
        /// and it returns a sequence of CopyResult.
        /// </summary>
        Task<IEnumerable<CopyResult>> CopyAsync(EntityId userId, EntityId sourceId,
            EntityId newId, EntityId parentId, PBSName newPBSName, StandardText newDescription, bool copyChildren,
            bool copyTasks, bool copyResources, bool copyTrips, bool copyEstimates);
    }
}
