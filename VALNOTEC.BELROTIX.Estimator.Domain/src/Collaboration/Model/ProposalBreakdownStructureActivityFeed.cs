/*
 * Models the activity feed of a proposal breakdown structure (PBS), along with its followers and
 * an in-memory lookup of feeds. The feed is built only through its nested Factory. Create records
 * a creation event, while CreateFrom, Import and CopyFrom rebuild or copy a feed without one. The
 * feed supplies a StandardFollowerManager, and its follower hooks and Delete record domain events
 * on the feed. Two follower managers share one interface with opposite meanings: one stores the
 * users who follow, the other stores the users who opted out. Cached feeds are stored per entity
 * id, each paired with its proposal id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public sealed class ReplyNotFoundException : EstimatorException
    {
        public ReplyNotFoundException(EntityId id)
            : base((string)null)
        {
            if (id == null) {
                throw new ArgumentNullException("id");
            }
            Id = id;
        }

        public EntityId Id { get; private set; }

        /// <summary>
        /// Id cannot be null here, because the constructor rejects a null id before assigning it.
        /// </summary>
        protected override string GetMessage() => $"Reply Feed '{Id.Value}' not found";
    }

    public class ActivityFeedInfo
    {
        public ActivityFeedInfo(Guid id, ActivityType type)
        {
            ActivityId = id;
            ActivityType = type;
        }
        public Guid ActivityId { get; private set; }
        public ActivityType ActivityType { get; private set; }
    }

    /// <summary>
    /// Two followers are equal only when both User and Name match, so the same user under two
    /// different names counts as two distinct values in a HashSet.
    /// </summary>
    public sealed class Follower : ValueObject<Follower>
    {
        public Follower(EntityId user, StandardName name)
        {
            if (user == null) {
                throw new ArgumentNullException("user");
            }

            if (name == null) {
                throw new ArgumentNullException("name");
            }

            User = user;
            Name = name;
        }

        public EntityId User { get; private set; }
        public StandardName Name { get; private set; }
        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[] { User, Name };
        }
    }

    /// <summary>
    /// Keeps an explicit set of followers: a user follows only after being added.
    /// </summary>
    public sealed class StandardFollowerManager : IFollowerManager
    {
        public StandardFollowerManager()
        {
            followers = new HashSet<Follower>();
        }

        private HashSet<Follower> followers;

        public int Count => followers.Count;

        /// <summary>
        /// Matches by User alone and ignores Name, so a user stored under an old name still counts
        /// as following.
        /// </summary>
        public bool HasFollower(Follower follower) =>
            followers.Any(f => f.User == follower.User);

        public void Add(Follower follower) {
            if (follower == null) {
                throw new ArgumentNullException("follower");
            }
            // The set removes duplicates only when User and Name both match, so adding user U as
            // "Ann" and then as "Anna" stores two entries and Count becomes 2.
            followers.Add(follower);
        }

        public void Remove(Follower follower) {
            if (follower == null) {
                throw new ArgumentNullException("follower");
            }
            // Removes every entry for the user whatever its Name; in the two-entry example, one
            // Remove drops both and Count returns to 0.
            followers.RemoveWhere(f=>f.User == follower.User);
        }

        public void Initialize(IEnumerable<Follower> followers) {
            if (followers == null) {
                throw new ArgumentNullException("followers");
            }
            foreach(var f in followers) {
                this.followers.Add(f);
            }
        }

        public IEnumerable<Follower> GetFollowers() => followers;
    }

    /// <summary>
    /// Inverts the meaning of the set: it holds exclusions, so every user follows unless excluded.
    /// An empty manager reports any user as a follower, and Count and GetFollowers describe the
    /// excluded users, not the followers.
    /// </summary>
    public sealed class SystemFollowerManager : IFollowerManager
    {
        private HashSet<Follower> excludedFollowers;

        public SystemFollowerManager()
        {
            excludedFollowers = new HashSet<Follower>();
        }

        public int Count => excludedFollowers.Count;

        public bool HasFollower(Follower follower) =>
            !excludedFollowers.Any(f => f.User == follower.User);

        public void Add(Follower follower) {
            if (follower == null) {
                throw new ArgumentNullException("follower");
            }
            // Joining removes every exclusion for the user, whatever its Name.
            excludedFollowers.RemoveWhere(f=>f.User == follower.User);
        }

        public void Remove(Follower follower) {
            if (follower == null) {
                throw new ArgumentNullException("follower");
            }
            // Leaving adds an exclusion, so removing the same user under two names stores two
            // entries, and a single Add later clears both.
            excludedFollowers.Add(follower);
        }

        public void Initialize(IEnumerable<Follower> followers) {
            if (followers == null) {
                throw new ArgumentNullException("followers");
            }

            // The list passed in is read as the initial exclusions, not as followers.
            foreach(var c in followers) {
                excludedFollowers.Add(c);
            }
        }

        public IEnumerable<Follower> GetFollowers() => excludedFollowers;

        public void Clear() {
            excludedFollowers.Clear();
        }
    }

    /// <summary>
    /// Pairs a feed with the id of its proposal, which is the value type the cache stores.
    /// </summary>
    public class PBSActivityFeedInfo
    {
        public ProposalBreakdownStructureActivityFeed Data { get; set; }
        public EntityId ProposalId { get; set; }
    }

    public sealed class ProposalBreakdownStructureActivityFeed
        : ActivityFeed<ProposalBreakdownStructureActivitySnapshot>
    {
        /// <summary>
        /// The PBS id becomes the feed's Source, which Delete later checks.
        /// </summary>
        private ProposalBreakdownStructureActivityFeed(EntityId id, EntityId source,
            IEnumerable<Follower> followers)
            : base(id, source, followers)
        {
        }

        public override ActivityType Type => ActivityType.PBS;

        protected override IFollowerManager CreateFollowerManager() => new StandardFollowerManager();

        protected override void OnFollowerAdded(Follower follower)
        {
            Record(new ProposalBreakdownStructureFollowerAdded(this, follower));
        }

        protected override void OnFollowerRemoved(Follower follower)
        {
            Record(new ProposalBreakdownStructureFollowerRemoved(this, follower));
        }

        /// <summary>
        /// Checks that the feed belongs to the given PBS, then runs the optional onDelete callback
        /// before recording the deletion event; if the callback throws, no event is recorded.
        /// </summary>
        public static void Delete(ProposalBreakdownStructureActivityFeed activity, 
            ProposalBreakdownStructure pbs,Action<ProposalBreakdownStructureActivityFeed> onDelete)
        {
            if (activity == null) {
                throw new ArgumentNullException("activity");
            }
            if (pbs == null) {
                throw new ArgumentNullException("pbs");
            }
            if (activity.Source != pbs.Id) {
                throw new ArgumentException("pbs");
            }
            if(onDelete != null) {
                onDelete(activity);
            }
            activity.Record(new ProposalBreakdownStructureActivityFeedDeleted(activity, pbs));
        }

        public static class Factory
        {
            public static ProposalBreakdownStructureActivityFeed Create(
                EntityId id, ProposalBreakdownStructure pbs, IEnumerable<Follower> followers)
            {
                if (pbs == null) {
                    throw new ArgumentNullException("pbs");
                }
                // The constructor is private, so these factory methods are the only way to obtain
                // a feed.
                ProposalBreakdownStructureActivityFeed a = 
                    new ProposalBreakdownStructureActivityFeed(id, pbs.Id, followers);
                // Only Create records a creation event; Import and CopyFrom build the same object
                // but record nothing.
                a.Record(new ProposalBreakdownStructureActivityFeedCreated(a, pbs));
                return a;
            }

            public static ProposalBreakdownStructureActivityFeed CreateFrom(ProposalBreakdownStructureActivitySnapshot snapshot)
            {
                if (snapshot == null) {
                    throw new ArgumentNullException("snapshot");
                }
                // Restores the feed from stored ids and followers without recording any event.
                return new ProposalBreakdownStructureActivityFeed(
                    snapshot.Id, snapshot.Source, SnapshotHelper.CreateFrom(snapshot.Followers));
            }

            public static ProposalBreakdownStructureActivityFeed Import(
                EntityId id, ProposalBreakdownStructure pbs, IEnumerable<Follower> followers)
            {
                if(pbs == null) {
                    throw new ArgumentNullException("pbs");
                }
                return new ProposalBreakdownStructureActivityFeed(id, pbs.Id, followers);
            }

            public static ProposalBreakdownStructureActivityFeed CopyFrom(
                EntityId id, ProposalBreakdownStructure pbs, IEnumerable<Follower> followers)
            {
                if (pbs == null) {
                    throw new ArgumentNullException("pbs");
                }
                return new ProposalBreakdownStructureActivityFeed(id, pbs.Id, followers);
            }
        }
    }

    /// <summary>
    /// Stores feed entries per entity id; a later Add or AddRange for an existing id replaces the
    /// earlier entry.
    /// </summary>
    public class ProposalBreakdownStructureActivityFeedCache
        : IProposalBreakdownStructureActivityFeedCache
    {
        public ProposalBreakdownStructureActivityFeedCache()
        {
            elements = new Dictionary<EntityId, PBSActivityFeedInfo>();
        }
        

        private IDictionary<EntityId, PBSActivityFeedInfo> elements;

        public void Add(EntityId id, PBSActivityFeedInfo element)
        {
            elements[id] = element;
        }
        public void AddRange(IEnumerable<KeyValuePair<EntityId, PBSActivityFeedInfo>> collection)
        {
            foreach (var i in collection)
            {
                elements[i.Key] = i.Value;
            }
        }
        public int Count => elements.Count;
        public bool Exists(EntityId id) => elements.ContainsKey(id);
        public bool Any(Func<KeyValuePair<EntityId, PBSActivityFeedInfo>, bool> predicate) =>
            elements.Any(predicate);
        /// <summary>
        /// FirstOrDefault returns a default pair when nothing matches, so the result is compared
        /// with that default and null is returned instead.
        /// </summary>
        public PBSActivityFeedInfo Find(Func<KeyValuePair<EntityId, PBSActivityFeedInfo>, bool> predicate)
        {
            KeyValuePair<EntityId, PBSActivityFeedInfo> c = elements.FirstOrDefault(predicate);
            if(!c.Equals(default(KeyValuePair<EntityId, PBSActivityFeedInfo>)))
            {
                return c.Value;
            }
            return null;
        }
        public IEnumerable<PBSActivityFeedInfo> Elements => elements.Values;
        public void Clear()
        {
            elements.Clear();
        }

        /// <summary>
        /// Unlike Find, the indexer throws KeyNotFoundException for an id that is not stored.
        /// </summary>
        public PBSActivityFeedInfo this[EntityId id] => elements[id];

        /// <summary>
        /// The untyped interface members cast their arguments directly, so an argument of the wrong
        /// type throws InvalidCastException.
        /// </summary>
        void IActivityFeedCache.Add(object id, object element)
        {
            Add((EntityId)id, (PBSActivityFeedInfo)element);
        }

        void IActivityFeedCache.AddRange(IEnumerable<KeyValuePair<object, object>> collection)
        {
            // Each pair's key and value are cast directly, so wrong types throw
            // InvalidCastException.
            AddRange(collection.Select(p => new KeyValuePair<EntityId, PBSActivityFeedInfo>(
                (EntityId)p.Key, (PBSActivityFeedInfo)p.Value)));
        }

        bool IActivityFeedCache.Exists(object id) => Exists((EntityId)id);
    }
}
