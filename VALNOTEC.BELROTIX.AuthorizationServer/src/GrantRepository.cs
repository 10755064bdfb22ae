/*
 * Stores IdentityServer persisted grants in the Entity Framework context's GrantSet. It converts
 * between the IdentityServer PersistedGrant model and the PersistedGrantData row, which holds the
 * subject id as a Guid UserId. Each write goes through the tracked set and is committed by its own
 * SaveChangesAsync call. Reads use AsNoTracking, so the rows they return are not tracked by the
 * context. The bulk removals and the session lookup deserialize each row's Data as an
 * ExtendedToken to get the client id, session id, creation time and lifetime.
 */
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using IdentityServer4.Models;
using IdentityServer4.Stores.Serialization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.AuthorizationServer.Model;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public class GrantRepository : IGrantRepository
    {
        private readonly EstimatorDatabaseContext context;
        private readonly IPersistentGrantSerializer serializer;

        public GrantRepository(EstimatorDatabaseContext context, IPersistentGrantSerializer serializer)
        {
            this.context = context;
            this.serializer = serializer;
        }

        /// <summary>
        /// Only Key, SubjectId, Type and Data are copied to the row, and SubjectId must be
        /// convertible by ToGuid, so a subject id that is not a Guid cannot be added.
        /// </summary>
        private PersistedGrantData GetData(PersistedGrant grant)
        {
            return new PersistedGrantData
            {
                Key = grant.Key,
                UserId = grant.SubjectId.ToGuid(),
                Type = grant.Type,
                Data = grant.Data
            };
        }

        /// <summary>
        /// A null row gives a null grant, which is how FindByKey and FindByExistingAsync report
        /// that nothing matched. SubjectId comes back in Guid string form, for example lowercase
        /// with hyphens.
        /// </summary>
        private PersistedGrant GetModel(PersistedGrantData data)
        {
            if (data == null) return null;

            return new PersistedGrant
            {
                Key = data.Key,
                SubjectId = data.UserId.ToString(),
                Type = data.Type,
                Data = data.Data
            };
        }

        public async Task Add(PersistedGrant grant)
        {
            if (grant == null)
            {
                throw new ArgumentNullException(nameof(grant));
            }

            context.GrantSet.Add(GetData(grant));

            await context.SaveChangesAsync();
        }

        public async Task<bool> Remove(PersistedGrant grant)
        {
            if (grant == null)
            {
                throw new ArgumentNullException(nameof(grant));
            }

            // The match is on Key only, and SingleOrDefault throws if two rows share a key. A
            // false result makes PersistedGrantStore skip its removal event.
            var g = context.GrantSet.SingleOrDefault(u => u.Key == grant.Key);
            if (g == null)
            {
                return false;
            }

            context.GrantSet.Remove(g);
            await context.SaveChangesAsync();
            return true;
        }

        public async Task Remove(string subjectId, string clientId)
        {
            if (!subjectId.IsPresent()) throw new ArgumentNullException(nameof(subjectId));
            if (!clientId.IsPresent()) throw new ArgumentNullException(nameof(clientId));

            // Each row's Data is deserialized to read its ClientId. The user is compared in Guid
            // string form, so a subjectId written in another Guid format, such as uppercase or
            // with braces, matches nothing. Matching rows are deleted when the following
            // SaveChangesAsync commits.
            context.GrantSet.Delete(g =>
            {
                var data = g.Data.DeserializeJSONToData<ExtendedToken>();
                return ( g.UserId.ToString() == subjectId
                    && data.ClientId.IsMatch( clientId ) );
            });

            await context.SaveChangesAsync();
        }

        public async Task Remove(string subjectId, string clientId, string type)
        {
            if (!subjectId.IsPresent()) throw new ArgumentNullException(nameof(subjectId));
            if (!clientId.IsPresent()) throw new ArgumentNullException(nameof(clientId));
            if (!type.IsPresent()) throw new ArgumentNullException(nameof(type));

            // This is the same filter as the two-argument Remove, with an added IsMatch on the
            // grant Type.
            context.GrantSet.Delete(g =>
            {
                var data = g.Data.DeserializeJSONToData<ExtendedToken>();
                return
                (
                    g.UserId.ToString() == subjectId
                    && data.ClientId.IsMatch(clientId)
                    && g.Type.IsMatch(type)
                );
            });

            await context.SaveChangesAsync();
        }

        public async Task<PersistedGrant> FindByKey(string key)
        {
            // SingleOrDefaultAsync throws if more than one row has the key; no row gives null
            // through GetModel.
            var item = await context.GrantSet.AsNoTracking().SingleOrDefaultAsync(g => g.Key==key);
            return GetModel(item);
        }

        public async Task<PersistedGrant> FindByExistingAsync(string user, string session)
        {    
            // All grant rows are loaded and filtered in memory, because the session id and
            // lifetime are read from each row's serialized Data.
            var grants = await context.GrantSet.AsNoTracking().ToListAsync();
            var zone =  ZoneInfo.GetDefaultZone();

            var existingGrant = grants.Select(g =>
            {
                var data = serializer.Deserialize<ExtendedToken>(g.Data);
                // Expiry is CreationTime taken as UTC plus Lifetime seconds. For example, a grant
                // created at 10:00:00 UTC with a Lifetime of 3600 expires at 11:00:00 UTC and
                // matches only while that time is still later than now.
                var datetime = new ZoneTimestamp(Timestamp.LoadFromUtc(new DateTime(data.CreationTime.Ticks, DateTimeKind.Utc)), zone);
                var expireDate = datetime.Value.PlusSeconds(data.Lifetime).ToDateTimeUtc();

                return new
                {
                    g.Key,
                    UserId = g.UserId.ToString(),
                    data.SessionId,
                    ExpireDate = expireDate
                };
            })
            .Where(eg => eg.UserId == user && eg.SessionId == session && DateTime.Compare(eg.ExpireDate, DateTime.UtcNow) > 0 )
            .FirstOrDefault();

            // The matching row is picked from the already loaded list by its key; when no grant
            // matched, null is returned.
            return GetModel( grants.Where(g => g.Key == existingGrant?.Key).FirstOrDefault());
        }

        public async Task<IEnumerable<PersistedGrant>> GetAll()
        {
            var items = await context.GrantSet.AsNoTracking().ToListAsync();

            return items.Select(g => 
            {
                return GetModel(g);
            });
        }

        public async Task<IEnumerable<PersistedGrant>> GetAll(string subjectId)
        {
            if (!subjectId.IsPresent()) throw new ArgumentNullException(nameof(subjectId));

            // The subject is compared against UserId in its Guid string form, as in Remove.
            var items = await context.GrantSet.AsNoTracking().Where(g => g.UserId.ToString() == subjectId).ToListAsync();

            return items.Select(g => 
            {
                return GetModel(g);
            });
        }

        public async Task<int> GetCount()
        {
            // This counts every row in GrantSet, whatever its type or expiry.
            return await context.GrantSet.CountAsync();
        }

    }
}
