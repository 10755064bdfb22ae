/*
 * Turns batch events whose source is a proposal into stored proposal event records. The proposal
 * serves as source, proposal and container at once, so the proposal and container lookups just
 * wrap the given object in a completed task. The activity feed is found by the proposal's id, each
 * record gets a fresh id from the proposal event factory, and the whole batch is written with one
 * CreateBatch call. Subclasses still supply GetSourceAsync, GetCollaborationEvent and the
 * two-argument GetData.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common
{
    public abstract class ProposalBatchDomainEventHandlerBase<TEvent, TInnerEvent, TData>
        : ProposalBatchDomainEventHandlerBase<TEvent, TInnerEvent, ProposalActivityFeed, ProposalEventInfo, Proposal, Proposal, TData>
        where TEvent : BatchDomainEvent
        where TInnerEvent : DomainEvent
        where TData : EventData
    {
        #region Ctor
        public ProposalBatchDomainEventHandlerBase(IServiceProvider provider) : base(provider)
        {
            // Both repositories are resolved once per handler instance and reused for every inner
            // event of every batch it handles.
            feedRepository = Provider.GetService<IProposalActivityRepository>();
            eventInfoRepository = Provider.GetService<IProposalEventInfoRepository>();
        }
        #endregion of Ctor


        protected abstract Task<TData> GetData(Proposal source, TInnerEvent innerEvent);


        #region Base Member Implementation
        protected override async Task<ProposalActivityFeed> GetActivityAsync(Proposal source, TInnerEvent innerEvent)
        {
            return await feedRepository.FindBySourceAsync(source.Id, ProposalActivityFeedCache, UserCache);
        }

        /// <summary>
        /// No lookup is made because the proposal is its own container, so the container later
        /// handed to GetData is the same object as the source.
        /// </summary>
        protected override Task<Proposal> GetProposalAsync(Proposal source, TInnerEvent innerEvent) => Task.FromResult(source);
        protected override Task<Proposal> GetContainerAsync(Proposal source, TInnerEvent innerEvent) => Task.FromResult(source);

        protected override ProposalEventInfo Create(ProposalActivityFeed activity, UserInfo user, TData data, ZoneTimestamp timestamp)
        {
            return ProposalEventInfo.Factory.Create(EntityId.NextId(), activity.Id, user, data, timestamp);
        }

        protected override void SaveEvents(IEnumerable<ProposalEventInfo> eventInfoList)
        {
            eventInfoRepository.CreateBatch(eventInfoList);
        }
        #endregion of Base Member Implementation

        #region Implementation
        /// <summary>
        /// Sealed so subclasses implement only the two-argument form; dropping the container loses
        /// nothing because it equals the source here.
        /// </summary>
        protected sealed override Task<TData> GetData(Proposal source, Proposal container, TInnerEvent innerEvent) =>GetData(source, innerEvent);
        /// <summary>
        /// Loads the feed by its own id, then loads the proposal named by the feed's Source through
        /// the base repository and its ProposalCache.
        /// </summary>
        protected virtual async Task<Proposal> GetProposalFromActivityAsync(EntityId id)
        {
            ProposalActivityFeed activity = await feedRepository.FindByAsync(id, ProposalActivityFeedCache, UserCache);
            return await GetProposalAsync(activity.Source);
        }
        #endregion of Implementation


        #region Data Access
        /// <summary>
        /// These null defaults are passed straight to the repository; override them to give the
        /// feed lookups a cache.
        /// </summary>
        protected virtual IProposalActivityFeedCache ProposalActivityFeedCache => null;
        protected virtual IUserCache UserCache => null;

        private IProposalActivityRepository feedRepository;
        private IProposalEventInfoRepository eventInfoRepository;
        #endregion of Data Access
    }
}
