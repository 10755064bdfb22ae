/*
 * Maps between the domain User and the UserData rows of EstimatorDatabaseContext. Reads query
 * UserSet and rebuild each User from a snapshot via DataHelper and User.Factory. Writes turn a
 * User's snapshot back into data and stage the change in the context, and no method here calls
 * SaveChanges. The existence checks also scan the change tracker, so a user that has been added
 * but not yet saved still counts as taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class UserRepository : BaseContextProvider, IUserRepository
    {
        public UserRepository(EstimatorDatabaseContext context ) : base(context)
        {

        }

        public virtual async Task<Boolean> ExistsAsync(EmailAddress userName)
        {
            if (userName == null) throw new ArgumentNullException(nameof(userName));

            // This query is translated to SQL, so whether its string comparison ignores case
            // depends on the database. The pending-entry check below always ignores case.
            if (await Context.UserSet.AnyAsync(u => u.Email == userName.Value))
            {
                return true;
            }

            // Rows staged with Add are not yet in the database, so the query above cannot see
            // them. For example, if two users with the same email are created before one save, the
            // second call returns true because of this scan.
            return Context.ChangeTracker.Entries<UserData>()
                .Any(e => e.State == Microsoft.EntityFrameworkCore.EntityState.Added && e.Entity.Email.Equals(userName.Value, StringComparison.OrdinalIgnoreCase));
        }

        public virtual async Task<Boolean> ExistsAsync(UserExternalId externalId)
        {
            if (externalId == null) throw new ArgumentNullException(nameof(externalId));

            if (await Context.UserSet.AnyAsync(u => u.ExternalId == externalId.Value))
            {
                return true;
            }

            return Context.ChangeTracker.Entries<UserData>()
                .Any(e => e.State == Microsoft.EntityFrameworkCore.EntityState.Added && e.Entity.ExternalId.Equals(externalId.Value, StringComparison.OrdinalIgnoreCase));
        }

        public virtual async Task<Boolean> CanChangeEmailAsync(User user, EmailAddress email)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));
            if (email == null) throw new ArgumentNullException(nameof(email));

            // Leaving out the user's own Id means keeping an unchanged email returns true. Unlike
            // ExistsAsync, this does not consider pending additions.
            return !await Context.UserSet.AnyAsync(u => u.Id != user.Id.Value && u.Email == email.Value);
        }

        public virtual async Task<Boolean> CanChangeExternalIdAsync(User user, UserExternalId externalId)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));
            if (externalId == null) throw new ArgumentNullException(nameof(externalId));

            return !await Context.UserSet.AnyAsync(u => u.Id != user.Id.Value && u.ExternalId == externalId.Value);
        }

        public virtual async Task<User?> FindByIdAsync(EntityId id, IUserCache? cache = null)
        {
            if (id == null) throw new ArgumentNullException(nameof(id));

            // Without a caller-supplied cache, a new empty one is used, so lookups are only reused
            // across calls that share the same cache instance. On a cache hit, no query runs.
            if (cache == null) cache = new UserCache();
            if (cache.Exists(id)) return cache[id];

            var result = await Context.UserSet.SingleOrDefaultAsync(u => u.Id == id.Value);

            if (result == null) return null;

            cache.Add(id, User.Factory.CreateFrom(DataHelper.GetSnapshot(result)));
            // The value is read back from the cache rather than returned directly, so callers get
            // the instance the cache holds.
            return cache[id];
        }

        public virtual async Task<User?> FindByEmailAsync(EmailAddress email)
        {
            if (email == null) throw new ArgumentNullException(nameof(email));

            var result = await Context.UserSet.SingleOrDefaultAsync(u => u.Email == email.Value);

            if (result == null) return null;

            return User.Factory.CreateFrom(DataHelper.GetSnapshot(result));
        }

        public virtual async Task<User?> FindByExternalIdAsync(String externalId)
        {
            if (externalId == null) throw new ArgumentNullException(nameof(externalId));

            // Only rows with the Windows login type match, so the same external id under another
            // login type gives null. SingleOrDefaultAsync throws if more than one row matches.
            var result = await Context.UserSet.SingleOrDefaultAsync(u => u.LoginType == (int)Data.UserManagement.UserLoginType.Windows && u.ExternalId == externalId);

            if (result == null) return null;

            return User.Factory.CreateFrom(DataHelper.GetSnapshot(result));
        }

        public virtual async Task<IEnumerable<User>> FindAllBySecurityRoleIdAsync(EntityId securityRoleId)
        {
            if (securityRoleId == null) throw new ArgumentNullException(nameof(securityRoleId));

            return await Context.UserSet.Where(u => u.SecurityRoleId == securityRoleId.Value).Select(u => User.Factory.CreateFrom(DataHelper.GetSnapshot(u))).ToListAsync();
        }

        public virtual async Task<IEnumerable<User>> FindAllAsync()
        {
            return await Context.UserSet.Select(u => User.Factory.CreateFrom(DataHelper.GetSnapshot(u))).ToListAsync();
        }

        public virtual void Create(User user)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));

            Context.UserSet.Add(DataHelper.GetData(user.GetSnapshot()));
        }

        public virtual void Update(User user)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));

            // Single throws when no row has this Id. The snapshot is mapped onto the loaded row
            // instead of attaching a new object.
            DataHelper.Map(Context.UserSet.Single(u => u.Id == user.Id.Value), user.GetSnapshot());
        }

        public virtual void Delete(User user)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));

            var data = Context.UserSet.Single(u => u.Id == user.Id.Value);

            // The user's ProposalLastAccess rows are removed before the user row, so both removals
            // are staged together.
            ProcessHelpers.Delete(Context.ProposalLastAccessSet, d => d.UserId == user.Id.Value);

            Context.UserSet.Remove(data);
        }
    }
}
