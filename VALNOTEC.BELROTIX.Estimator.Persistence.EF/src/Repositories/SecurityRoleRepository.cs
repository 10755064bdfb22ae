/*
 * Keeps security roles in the Entity Framework context, converting between the stored
 * SecurityRoleData rows and SecurityRole domain objects through DataHelper snapshots. Reads query
 * the context, and the existence checks also look at roles added to the change tracker but not yet
 * saved. Create, Update and Delete only change tracked state. None of them saves, so changes stay
 * pending in the shared context until it is saved.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class SecurityRoleRepository : BaseContextProvider, ISecurityRoleRepository, IRepository
    {
        public SecurityRoleRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        public virtual async Task<bool> ExistsAsync(StandardName name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            // A match in the database is enough. Otherwise the tracker is checked, so a role
            // passed to Create but not yet saved also counts, and a second Create with the same
            // name can be caught.
            if (await Context.SecurityRoleSet.AnyAsync(r => r.Name == name.Value))
            {
                return true;
            }
            return Context.ChangeTracker.Entries<SecurityRoleData>()
                .Any(e => e.State == EntityState.Added && e.Entity.Name == name.Value);
        }

        public virtual async Task<bool> ExistsAsync(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }
            if (await Context.SecurityRoleSet.AnyAsync(r => r.Id == id.Value))
            {
                return true;
            }
            return Context.ChangeTracker.Entries<SecurityRoleData>()
                .Any(e => e.State == EntityState.Added && e.Entity.Id == id.Value);
        }

        /// <summary>
        /// Permissions are loaded with the role so the snapshot, and the rebuilt SecurityRole,
        /// carry them. Returns null when no row has the id.
        /// </summary>
        public virtual async Task<SecurityRole> FindByAsync(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }
            SecurityRoleData data = await Context.SecurityRoleSet
                .Include(r => r.Permissions)
                .SingleOrDefaultAsync(r => r.Id == id.Value);
            if (data == null)
            {
                return null;
            }
            var snapshot = DataHelper.GetSnapshot(data);
            SecurityRole role = SecurityRole.Factory.CreateFrom(snapshot);

            return role;
        }

        public virtual async Task<bool> CanRenameAsync(EntityId id, StandardName name)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            // Leaves out the role's own row, so renaming a role to its current name is allowed.
            // Unlike ExistsAsync, this checks only saved rows, not pending additions.
            return !await Context.SecurityRoleSet.AnyAsync(r => r.Name == name.Value && r.Id != id.Value);
        }

        public virtual async Task<bool> CanDeleteAsync(SecurityRole role)
        {
            // A role that any user still references cannot be deleted. The result is false as soon
            // as one user row has this role id.
            return !await Context.UserSet.AnyAsync(u => u.SecurityRoleId == role.Id.Value);
        }

        public virtual void Create(SecurityRole role)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }
            var data = DataHelper.GetData(role.GetSnapshot());
            Context.SecurityRoleSet.Add(data);
        }

        public virtual void Update(SecurityRole role)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }
            // Single throws if no saved row has the id. Permissions are included so that Map can
            // change the role's permission collection on the tracked entity.
            SecurityRoleData data = Context.SecurityRoleSet
                .Include(r => r.Permissions)
                .Single(r => r.Id == role.Id.Value);
            var snapshot = role.GetSnapshot();
            DataHelper.Map(data, snapshot);
        }

        public virtual void Delete(SecurityRole role)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }
            // The role's permission rows are marked for removal before the role itself, so saving
            // does not leave permissions pointing at a missing role.
            Context.SecurityPermissionSet.RemoveRange(Context.SecurityPermissionSet
                .Where(i => i.SecurityRoleId == role.Id.Value));
            SecurityRoleData data = Context.SecurityRoleSet.Single(r => r.Id == role.Id.Value);
            Context.SecurityRoleSet.Remove(data);
        }
    }
}
