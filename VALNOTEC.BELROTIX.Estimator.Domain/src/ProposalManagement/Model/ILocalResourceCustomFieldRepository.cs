/*
 * Persistence contract for a proposal's local resource custom fields. It offers existence and
 * rename checks by name, lookup by id or all fields per proposal, and synchronous single or batch
 * writes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface ILocalResourceCustomFieldRepository : IRepository
    {
        /// <summary>
        /// The count comes back as a byte, so it can only range from 0 to 255.
        /// </summary>
        Task<byte> GetResourceCountAsync(EntityId proposal);

        Task<bool> ExistsAsync(EntityId proposal, LocalResourceCustomFieldName name);

        Task<bool> CanRenameAsync(EntityId proposal, EntityId id, LocalResourceCustomFieldName name);

        Task<LocalResourceCustomField> FindByAsync(EntityId id);

        Task<IEnumerable<LocalResourceCustomField>> FindAllAsync(EntityId proposal);

        void Create(LocalResourceCustomField resource);

        void CreateBatch(IEnumerable<LocalResourceCustomField> customFields);

        void Update(LocalResourceCustomField resource);

        void Delete(LocalResourceCustomField resource);
    }
}
