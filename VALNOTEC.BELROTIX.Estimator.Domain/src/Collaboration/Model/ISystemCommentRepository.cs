/*
 * Repository contract for SystemComment objects with async lookups by id or activity feed id and
 * synchronous create, delete and update; it extends no base repository.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public interface ISystemCommentRepository
    {
        Task<SystemComment> FindByAsync(EntityId id);
        Task<IEnumerable<SystemComment>> FindByActivityAsync(EntityId activity);

        void Create(SystemComment comment);
        void Delete(SystemComment comment);
        void Update(SystemComment comment);
    }
}
