/*
 * Repository contract for TaskComment objects: async lookups by id, activity feed id or proposal
 * id, plus synchronous create, delete and update.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public interface ITaskCommentRepository : IRepository
    {
        Task<TaskComment> FindByAsync(EntityId id);
        Task<IEnumerable<TaskComment>> FindByActivityAsync(EntityId activity);
        Task<IEnumerable<TaskComment>> FindByProposalAsync(EntityId proposalId);

        void Create(TaskComment comment);
        void Delete(TaskComment comment);
        void Update(TaskComment comment);
    }
}
