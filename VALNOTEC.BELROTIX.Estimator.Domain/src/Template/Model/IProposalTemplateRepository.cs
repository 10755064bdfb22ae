/*
 * Repository for ProposalTemplate adding existence checks by name or id, a rename check,
 * synchronous Create and Update, and two async bulk operations, Copy and CreateFromProposal, whose
 * CopyTemplateResult and CreateResult sequences are the same types the template copy and creation
 * services take as input when they build domain events.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Create;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Model
{
    public interface IProposalTemplateRepository : IRepository, IRepository<ProposalTemplate>
    {
        Task<bool> ExistsAsync(TemplateName name);

        Task<bool> ExistsAsync(EntityId id);

        Task<bool> CanRenameAsync(EntityId id, TemplateName name);

        void Create(ProposalTemplate template);

        void Update(ProposalTemplate template);

        Task<IEnumerable<CopyTemplateResult>> Copy(EntityId userId, EntityId sourceId, EntityId newId,
            TemplateName newTemplateName, StandardText newDescription);

        Task<IEnumerable<CreateResult>> CreateFromProposal(EntityId templateId, EntityId id,
            TemplateName newTemplateName);
    }
}
