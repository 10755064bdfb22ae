/*
 * Defines storage access for security roles: existence checks by name or id, lookup by id, checks
 * before a rename or delete, and synchronous create, update and delete calls.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model
{
    public interface ISecurityRoleRepository : IRepository
    {
        Task<bool> ExistsAsync(StandardName name);
        Task<bool> ExistsAsync(EntityId id);
        Task<SecurityRole> FindByAsync(EntityId id);

        Task<bool> CanRenameAsync(EntityId id, StandardName name);
        Task<bool> CanDeleteAsync(SecurityRole role);

        void Create(SecurityRole role);
        void Update(SecurityRole role);
        void Delete(SecurityRole role);
    }
}
