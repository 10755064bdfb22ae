/*
 * Storage contract for TaskCustomFieldDefinition, scoped per proposal. It provides name existence
 * and rename checks, a definition count, lookup by id and listing per proposal, plus synchronous
 * create, batch create, update and delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface ITaskCustomFieldDefinitionRepository : IRepository
    {
        Task<bool> ExistsAsync(EntityId proposal, TaskCustomFieldName name);
        Task<bool> CanRenameAsync(EntityId proposal, EntityId id, TaskCustomFieldName name);
        /// <summary>
        /// The count is a byte, so it can only express values from 0 to 255 per proposal.
        /// </summary>
        Task<byte> GetDefinitionCountAsync(EntityId proposal);
        Task<TaskCustomFieldDefinition> FindByIdAsync(EntityId id);
        Task<IEnumerable<TaskCustomFieldDefinition>> FindAllAsync(EntityId proposal);

        void Create(TaskCustomFieldDefinition definition);
        void CreateBatch(IEnumerable<TaskCustomFieldDefinition> definitions);
        void Update(TaskCustomFieldDefinition definition);
        void Delete(TaskCustomFieldDefinition definition);
    }
}
