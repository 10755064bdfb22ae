using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public interface ITaskActivityFeedCache : IActivityFeedCache<EntityId, TaskActivityFeedInfo>
    {
    }

    /// <summary>
    /// A cached task feed with the proposal its task belongs to.
    /// </summary>
    public class TaskActivityFeedInfo
    {
        public TaskActivityFeed Data { get; set; }
        public EntityId ProposalId { get; set; }
    }

    public sealed class TaskActivityFeed
        : ActivityFeed<TaskActivitySnapshot>
    {
        private TaskActivityFeed(EntityId id, EntityId source,
            IEnumerable<Follower> followers)
            : base(id, source, followers)
        {
        }

        public override ActivityType Type => ActivityType.Task;

        protected override IFollowerManager CreateFollowerManager() => new StandardFollowerManager();

        protected override void OnFollowerAdded(Follower follower)
        {
            Record(new TaskFollowerAdded(this, follower));
        }

        protected override void OnFollowerRemoved(Follower follower)
        {
            Record(new TaskFollowerRemoved(this, follower));
        }

        public static class Factory
        {
            public static TaskActivityFeed Create(
                EntityId id, Task task, IEnumerable<Follower> followers)
            {
                if (task == null) {
                    throw new ArgumentNullException("task");
                }
                TaskActivityFeed a = new TaskActivityFeed(id, task.Id, followers);
                // Only a fresh creation records a created event.
                a.Record(new TaskActivityFeedCreated(a, task));
                return a;
            }

            /// <summary>
            /// Rebuilds a stored feed without recording any event.
            /// </summary>
            public static TaskActivityFeed CreateFrom(TaskActivitySnapshot snapshot)
            {
                if (snapshot == null) {
                    throw new ArgumentNullException("snapshot");
                }
                return new TaskActivityFeed(
                    snapshot.Id, snapshot.Source, SnapshotHelper.CreateFrom(snapshot.Followers));
            }

            /// <summary>
            /// Import and CopyFrom record no event; the callers raise their own.
            /// </summary>
            public static TaskActivityFeed Import(
                EntityId id, Task task, IEnumerable<Follower> followers)
            {
                if (task == null) {
                    throw new ArgumentNullException("task");
                }
                return new TaskActivityFeed(id, task.Id, followers);
            }

            public static TaskActivityFeed CopyFrom(
                EntityId id, Task source, Task task, IEnumerable<Follower> followers)
            {
                if (source == null) {
                    throw new ArgumentNullException("source");
                }
                if (task == null) {
                    throw new ArgumentNullException("task");
                }
                return new TaskActivityFeed(id, task.Id, followers);
            }

            public static TaskActivityFeed CopyFrom(
                EntityId id, Task source, Task task, params Follower[] followers)
            {
                return CopyFrom(id, source, task, (IEnumerable<Follower>)followers);
            }
        }
    }

    public class TaskActivityFeedCache
        : ITaskActivityFeedCache
    {
        public TaskActivityFeedCache()
        {
            elements = new Dictionary<EntityId, TaskActivityFeedInfo>();
        }

        private IDictionary<EntityId, TaskActivityFeedInfo> elements;

        public void Add(EntityId id, TaskActivityFeedInfo element)
        {
            // A repeated id overwrites the earlier entry.
            elements[id] = element;
        }
        public void AddRange(IEnumerable<KeyValuePair<EntityId, TaskActivityFeedInfo>> collection)
        {
            foreach (var i in collection)
            {
                elements[i.Key] = i.Value;
            }
        }
        public int Count => elements.Count;
        public bool Exists(EntityId id) => elements.ContainsKey(id);
        public bool Any(Func<KeyValuePair<EntityId, TaskActivityFeedInfo>, bool> predicate) =>
            elements.Any(predicate);
        public TaskActivityFeedInfo Find(Func<KeyValuePair<EntityId, TaskActivityFeedInfo>, bool> predicate)
        {
            // No match gives the default pair, whose value is null.
            return elements.FirstOrDefault(predicate).Value;
        }
        public IEnumerable<TaskActivityFeedInfo> Elements => elements.Values;
        public void Clear()
        {
            elements.Clear();
        }

        public TaskActivityFeedInfo this[EntityId id] => elements[id];

        void IActivityFeedCache.Add(object id, object element)
        {
            Add((EntityId)id, (TaskActivityFeedInfo)element);
        }

        void IActivityFeedCache.AddRange(IEnumerable<KeyValuePair<object, object>> collection)
        {
            AddRange(collection.Select(p => new KeyValuePair<EntityId, TaskActivityFeedInfo>(
                (EntityId)p.Key, (TaskActivityFeedInfo)p.Value)));
        }

        bool IActivityFeedCache.Exists(object id) => Exists((EntityId)id);
    }
}
