/*
 * Keeps taggable users and their tag links in the Entity Framework context, turning
 * UserTaggableData rows into TaggableUser objects through DataHelper snapshots. Users are found by
 * source id, by id, or by the tags linked to them. On Update, tag links missing from the new
 * snapshot are removed before the snapshot is mapped onto the tracked row. Nothing is saved here.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class TaggableUserRepository : BaseContextProvider, ITaggableUserRepository, IRepository
    {
        public TaggableUserRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        public async Task<TaggableUser> FindBySourceAsync(EntityId source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Matches on SourceId, not on the row's own Id. If several rows share a source, the
            // first is used.
            UserTaggableData data = await Context.UserTaggableSet
                .Include(t => t.Tags)
                .FirstOrDefaultAsync(t => t.SourceId == source.Value);
            if (data == null)
            {
                return null;
            }

            var snapshot = DataHelper.GetSnapshot(data);
            TaggableUser user = TaggableUser.Factory.CreateFrom(snapshot);

            return user;
        }

        public virtual async Task<bool> HasTagsAsync(EntityId user)
        {
            // SingleAsync throws when no row, or more than one row, has this source id. A null
            // Tags collection counts as having no tags.
            UserTaggableData data = await Context.UserTaggableSet
                .Where(a => a.SourceId == user.Value)
                .Include(a => a.Tags)
                .SingleAsync();

            return data.Tags?.Any() == true;
        }

        public virtual async Task<IEnumerable<TaggableUser>> FindByTagsAsync(IEnumerable<EntityId> tags)
        {
            Guid[] filter = tags.Select(t => t.Value).ToArray();

            // Tag links whose TagId is in the filter are joined to their users. Distinct keeps a
            // user matching two tags from showing up twice. An empty tag list gives an empty
            // result.
            return await Context.UserTagInfoSet
                .Where(info => filter.Any(id => info.TagId == id))
                .Join(Context.UserTaggableSet, u => u.TaggableUserId, t => t.Id, (u, t) => t)
                .Include(t => t.Tags)
                .Distinct()
                .Select(t => TaggableUser.Factory.CreateFrom(DataHelper.GetSnapshot(t)))
                .ToListAsync();
        }

        public virtual void Create(TaggableUser component)
        {
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }
            var data = DataHelper.GetData(component.GetSnapshot());
            Context.UserTaggableSet.Add(data);
        }

        public virtual void Update(TaggableUser component)
        {
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }
            UserTaggableData data = Context.UserTaggableSet.Single(t => t.Id == component.Id.Value);
            TaggableUserSnapshot snapshot = component.GetSnapshot();
            // Stale links are only looked for when Tags is set on the loaded row, since the query
            // above does not include it.
            if (data.Tags != null)
            {
                RemoveDeletedComponentTags(data.Tags, snapshot.Tags);
            }
            DataHelper.Map(data, snapshot);
        }

        private void RemoveDeletedComponentTags(ICollection<UserTagInfoData> tagInfos, IList<TagInfoSnapshot> tags)
        {
            // A link is kept only if some snapshot tag has the same TagId. For example, with links
            // A, B, C and snapshot tags A and C, only B is removed.
            IEnumerable<UserTagInfoData> tagsToDelete = tagInfos.Where(t => !tags.Any(t2 => t2.Tag == t.TagId));
            Context.UserTagInfoSet.RemoveRange(tagsToDelete);
        }

        public virtual void Delete(TaggableUser component)
        {
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }
            // Only the user row is marked for removal. Its tag links are not removed here.
            UserTaggableData data = Context.UserTaggableSet.Single(a => a.Id == component.Id.Value);
            Context.UserTaggableSet.Remove(data);
        }
    }
}
