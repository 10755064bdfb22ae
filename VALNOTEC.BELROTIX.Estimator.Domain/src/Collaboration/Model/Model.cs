/*
 * Declares the collaboration contracts: caches that hold activity feed elements by key, a generic
 * activity feed repository with a proposal-specific version, a follower manager and a notification
 * repository. Feed lookups accept optional IActivityFeedCache and IUserCache arguments that
 * default to null. A caller can therefore pass caches into several lookups or pass none at all.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
	public interface IActivityFeedCache
	{
		int Count { get; }

		void Clear();
		void Add(object id, object element);
		void AddRange(IEnumerable<KeyValuePair<object, object>> collection);
		bool Exists(object id);
	}

	/// <summary>
	/// Extends the object-keyed cache with typed members, so an implementation must provide both
	/// the object form and the TKey, TEntity form of Add, AddRange and Exists.
	/// </summary>
	public interface IActivityFeedCache<TKey, TEntity> : IActivityFeedCache where TEntity : class
	{
		void Add(TKey id, TEntity element);
		void AddRange(IEnumerable<KeyValuePair<TKey, TEntity>> collection);
		bool Exists(TKey id);
		bool Any(Func<KeyValuePair<TKey, TEntity>, bool> predicate);
		TEntity Find(Func<KeyValuePair<TKey, TEntity>, bool> predicate);

		IEnumerable<TEntity> Elements { get; }

		TEntity this[TKey id] { get; }
	}

	/// <summary>
	/// T must be an ActivityFeed over TData. TData must derive from ActivityFeedSnapshot and have a
	/// parameterless constructor, so an implementation can create an empty snapshot with new
	/// TData().
	/// </summary>
	public interface IActivityFeedRepository<T, TData> : IRepository<T> where T : ActivityFeed<TData> where TData : ActivityFeedSnapshot, new()
	{
		Task<bool> ExistsAsync(EntityId source);
		Task<T> FindByAsync(EntityId id, IActivityFeedCache cache = null, IUserCache userCache = null);
		Task<T> FindBySourceAsync(EntityId source, IActivityFeedCache cache = null, IUserCache userCache = null);

		void Create(T feed);
		void CreateBatch(IEnumerable<T> feeds);
		void Update(T feed);
	}

	public interface IFollowerManager
	{
		int Count { get; }

		bool HasFollower(Follower follower);
		void Add(Follower follower);
		void Remove(Follower follower);
		void Initialize(IEnumerable<Follower> followers);

		IEnumerable<Follower> GetFollowers();
	}

	public interface INotificationRepository
	{
		Task<Notification> FindByAsync(EntityId id);
		Task<IEnumerable<Notification>> FindByFollowerAsync(EntityId follower);
		Task<IEnumerable<Notification>> FindByActivityAsync(EntityId activity, ActivityType type);
		/// <summary>
		/// These two lookups return sequences directly instead of Tasks, so callers do not await
		/// them, unlike the other finders in this interface.
		/// </summary>
		IEnumerable<Notification> FindByReplyAsync(EntityId activity, ActivityType type, EntityId replyId);
		IEnumerable<Notification> FindByCommentAsync(EntityId activity, ActivityType type, EntityId commentId);

		void Create(Notification notification);
		void Update(Notification notification);
		void Delete(Notification notification);
		void Delete(IEnumerable<Notification> notifications);
	}

	public interface IProposalActivityRepository : IActivityFeedRepository<ProposalActivityFeed, ProposalActivitySnapshot>, IRepository<ProposalActivityFeed>
	{
		IEnumerable<ActivityFeedInfo> FindHierarchicalActivityFeeds(IEnumerable<ProposalActivityFeed> feeds, IProposalActivityFeedCache cache = null);
		Task<ProposalActivityFeed> FindByProposalAsync(EntityId proposalId, IProposalActivityFeedCache cache = null);
		/// <summary>
		/// Each result pairs a feed with the Proposal it was found for, so callers need not match
		/// the two up by id.
		/// </summary>
		Task<IEnumerable<Tuple<ProposalActivityFeed, Proposal>>> FindByProposalsAsync(IEnumerable<Proposal> proposals);
	}
}
