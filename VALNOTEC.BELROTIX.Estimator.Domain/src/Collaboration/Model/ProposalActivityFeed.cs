using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public interface IProposalActivityFeedCache : IActivityFeedCache<EntityId, ProposalActivityFeed>
    {
    }

    public sealed class ProposalActivityFeed
        : ActivityFeed<ProposalActivitySnapshot>
    {
        private ProposalActivityFeed(EntityId id, EntityId source,
            IEnumerable<Follower> followers)
            : base(id, source, followers)
        {
        }

        public override ActivityType Type => ActivityType.Proposal;

        protected override IFollowerManager CreateFollowerManager() => new StandardFollowerManager();

        protected override void OnFollowerAdded(Follower follower)
        {
            Record(new ProposalFollowerAdded(this, follower));
        }

        protected override void OnFollowerRemoved(Follower follower)
        {
            Record(new ProposalFollowerRemoved(this, follower));
        }

        public static class Factory
        {
            public static ProposalActivityFeed Create(
                EntityId id, Proposal proposal, IEnumerable<Follower> followers)
            {
                if (proposal == null) {
                    throw new ArgumentNullException("proposal");
                }
                ProposalActivityFeed a =
                    new ProposalActivityFeed(id, proposal.Id, followers);
                // Only a fresh creation records a created event.
                a.Record(new ProposalActivityFeedCreated(a, proposal));
                return a;
            }

            /// <summary>
            /// Rebuilds a stored feed without recording any event.
            /// </summary>
            public static ProposalActivityFeed CreateFrom(ProposalActivitySnapshot snapshot)
            {
                if (snapshot == null) {
                    throw new ArgumentNullException("snapshot");
                }
                return new ProposalActivityFeed(
                    snapshot.Id, snapshot.Source, SnapshotHelper.CreateFrom(snapshot.Followers));
            }

            /// <summary>
            /// Import and CopyFrom record no event; the callers raise their own.
            /// </summary>
            public static ProposalActivityFeed Import(
                EntityId id, EntityId proposal, params Follower[] followers)
            {
                if (proposal == null) {
                    throw new ArgumentNullException("proposal");
                }
                return new ProposalActivityFeed(id, proposal, followers);
            }

            public static ProposalActivityFeed CopyFrom(
                EntityId id, Proposal source, Proposal proposal, IEnumerable<Follower> followers)
            {
                if (source == null) {
                    throw new ArgumentNullException("source");
                }
                if (proposal == null) {
                    throw new ArgumentNullException("proposal");
                }
                return new ProposalActivityFeed(id, proposal.Id, followers);
            }
        }
    }

    public class ProposalActivityFeedCache
        : IProposalActivityFeedCache
    {
        public ProposalActivityFeedCache()
        {
            elements = new Dictionary<EntityId, ProposalActivityFeed>();
        }

        private IDictionary<EntityId, ProposalActivityFeed> elements;

        public void Add(EntityId id, ProposalActivityFeed element)
        {
            // A repeated id overwrites the earlier entry.
            elements[id] = element;
        }
        public void AddRange(IEnumerable<KeyValuePair<EntityId, ProposalActivityFeed>> collection)
        {
            foreach (var i in collection)
            {
                elements[i.Key] = i.Value;
            }
        }
        public int Count => elements.Count;
        public bool Exists(EntityId id) => elements.ContainsKey(id);
        public bool Any(Func<KeyValuePair<EntityId, ProposalActivityFeed>, bool> predicate) =>
            elements.Any(predicate);
        public ProposalActivityFeed Find(Func<KeyValuePair<EntityId, ProposalActivityFeed>, bool> predicate)
        {
            // No match gives the default pair, whose value is null.
            return elements.FirstOrDefault(predicate).Value;
        }
        public IEnumerable<ProposalActivityFeed> Elements => elements.Values;
        public void Clear()
        {
            elements.Clear();
        }

        public ProposalActivityFeed this[EntityId id] => elements[id];

        void IActivityFeedCache.Add(object id, object element)
        {
            Add((EntityId)id, (ProposalActivityFeed)element);
        }

        void IActivityFeedCache.AddRange(IEnumerable<KeyValuePair<object, object>> collection)
        {
            AddRange(collection.Select(p => new KeyValuePair<EntityId, ProposalActivityFeed>(
                (EntityId)p.Key, (ProposalActivityFeed)p.Value)));
        }

        bool IActivityFeedCache.Exists(object id) => Exists((EntityId)id);
    }
}
