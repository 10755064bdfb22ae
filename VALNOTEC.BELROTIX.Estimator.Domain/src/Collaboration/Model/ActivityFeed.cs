/*
 * Base aggregate for a feed that is tied to a source entity and holds a set of followers. A
 * derived type decides how followers are stored by returning an IFollowerManager from
 * CreateFollowerManager. It reacts to changes through OnFollowerAdded and OnFollowerRemoved. Add
 * and Remove update the manager first and then call the hook, so if the manager throws, the hook
 * is not called.
 */
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public abstract class ActivityFeed : AggregateRoot
    {
        private IFollowerManager followers;


        public EntityId Source { get; private set; }


        public abstract ActivityType Type { get; }
        /// <summary>
        /// Created on first access; the constructor touches it through Initialize, so the manager
        /// exists once construction ends.
        /// </summary>
        protected IFollowerManager Followers
        {
            get
            {
                if (followers == null)
                {
                    followers = CreateFollowerManager();
                }
                return followers;
            }
        }


        protected ActivityFeed(EntityId id, EntityId source, IEnumerable<Follower> followers)
            : base(id)
        {
            if (source == null)
            {
                throw new global::System.ArgumentNullException("source");
            }
            if (followers == null)
            {
                throw new global::System.ArgumentNullException("followers");
            }
            Source = source;
            // This runs CreateFollowerManager from the base constructor, before any derived
            // constructor body, so an override must not rely on fields that body sets.
            Followers.Initialize(followers);
        }




        protected abstract IFollowerManager CreateFollowerManager();
        protected abstract void OnFollowerAdded(Follower follower);
        protected abstract void OnFollowerRemoved(Follower follower);


        /// <summary>
        /// There is no null check here, unlike Add and Remove; the answer comes straight from the
        /// manager.
        /// </summary>
        public bool HasFollower(Follower follower)
        {
            return Followers.HasFollower(follower);
        }
        public void Add(Follower follower)
        {
            if (follower == null)
            {
                throw new global::System.ArgumentNullException("follower");
            }
            Followers.Add(follower);
            OnFollowerAdded(follower);
        }
        public void Remove(Follower follower)
        {
            if (follower == null)
            {
                throw new global::System.ArgumentNullException("follower");
            }
            Followers.Remove(follower);
            OnFollowerRemoved(follower);
        }
        public virtual IEnumerable<Follower> GetFollowers()
        {
            return Followers.GetFollowers();
        }
    }
}
