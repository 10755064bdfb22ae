/*
 * Declares the storage contract for Proposal aggregates. It offers existence checks by name or id,
 * lookups by id or name that go through an IProposalCache, and checks on whether a proposal can be
 * renamed or have its duration changed. It also covers single and batch writes and two ways to
 * build a new proposal: copying an existing one or starting from a template. Lookups, checks, Copy
 * and CreateFromTemplate return tasks, while Create, Update and UpdateBatch are synchronous void
 * calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Create;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IProposalRepository : IRepository, IRepository<Proposal>
    {
        Task<bool> ExistsAsync(ProposalName name);
        Task<bool> ExistsAsync(EntityId id);
        Task<Proposal> FindByAsync(EntityId id, IProposalCache cache);
        /// <summary>
        /// The cache is optional here and defaults to null, whereas FindByAsync requires the caller
        /// to pass one.
        /// </summary>
        Task<Proposal> FindByNameAsync(ProposalName name, IProposalCache cache = null);
        Task<bool> CanChangeDurationAsync(Proposal proposal, DurationAdjustment adjustment);
        Task<bool> CanRenameAsync(EntityId id, ProposalName name);
        void Create(Proposal proposal);
        void Update(Proposal proposal);
        void UpdateBatch(IEnumerable<Proposal> proposals);
        /// <summary>
        /// The caller supplies the new proposal's id, so the copy's identity is fixed before the
        /// call. The outcome comes back as a sequence of CopyResult values rather than the new
        /// Proposal.
        /// </summary>
        Task<IEnumerable<CopyResult>> Copy(EntityId userId, 
                                        EntityId sourceId, 
                                        EntityId newId, 
                                        ProposalName newProposalName,
                                        StandardText newDescription);

        /// <summary>
        /// As with Copy, the caller picks the new id, and every scheduling setting is passed in
        /// explicitly. The outcome is reported as a sequence of CreateResult values.
        /// </summary>
        Task<IEnumerable<CreateResult>> CreateFromTemplate(EntityId templateId,
                                        EntityId id,
                                        ProposalName name,
                                        StandardText description,
                                        System.DateTime dueDate,
                                        Timescale timescale,
                                        FiscalStartMonth fiscalStartMonth,
                                        FiscalYearDefinition fiscalYearDefinition,
                                        Period period,
                                        int duration,
                                        EntityId userId);
    }
}
