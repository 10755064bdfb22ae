/*
 * Turns batch events whose source is a task into stored task event records. The proposal is loaded
 * by the task's Proposal id, and the task's breakdown structure, found by its
 * ProposalBreakdownStructure id, is the container. Activity feeds are found by the task's id,
 * records come from the task event factory with new ids, and one CreateBatch call stores them all.
 * Subclasses still supply GetSourceAsync, GetCollaborationEvent and GetData. GetTaskAsync keeps
 * the last loaded task, so repeated requests for the same id hit the repository once.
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
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common
{
	public abstract class TaskBatchDomainEventHandlerBase<TEvent, TInnerEvent, TData>
        : ProposalBatchDomainEventHandlerBase<TEvent, TInnerEvent, TaskActivityFeed, TaskEventInfo, Task, ProposalBreakdownStructure, TData>
        where TEvent : BatchDomainEvent
        where TInnerEvent : DomainEvent
        where TData : EventData
    {
        #region Ctor
        public TaskBatchDomainEventHandlerBase(IServiceProvider provider) : base(provider)
        {
            taskRepository = provider.GetService<ITaskRepository>();
            activityRepository = provider.GetService<ITaskActivityRepository>();
            eventInfoRepository = provider.GetService<ITaskEventInfoRepository>();
            pbsRepository = provider.GetService<IProposalBreakdownStructureRepository>();
        }
        #endregion of Ctor


        #region Base Member Implementation
        protected override async Task<TaskActivityFeed> GetActivityAsync(Task source, TInnerEvent innerEvent)
        {
            return await activityRepository.FindBySourceAsync(source.Id, TaskActivityFeedCache, UserCache);
        }

        /// <summary>
        /// Routes through the base GetProposalAsync(EntityId), so a ProposalCache override applies
        /// here too.
        /// </summary>
        protected override async Task<Proposal> GetProposalAsync(Task source, TInnerEvent innerEvent) => await GetProposalAsync(source.Proposal);
        protected override async Task<ProposalBreakdownStructure> GetContainerAsync(Task source, TInnerEvent innerEvent)
        {
            return await pbsRepository.FindByAsync(source.ProposalBreakdownStructure, ProposalBreakdownStructureCache);
        }

        protected override TaskEventInfo Create(TaskActivityFeed activity, UserInfo user, TData data, ZoneTimestamp timestamp)
        {
            return TaskEventInfo.Factory.Create(EntityId.NextId(), activity.Id, user, data, timestamp);
        }

        protected override void SaveEvents(IEnumerable<TaskEventInfo> eventInfoList)
        {
            eventInfoRepository.CreateBatch(eventInfoList);
        }
        #endregion of Base Member Implementation

        #region Access Managememt
        /// <summary>
        /// Holds only the most recently loaded task for the life of this handler instance, across
        /// batches as well; a request for another id replaces it.
        /// </summary>
        private Task cachedTask;

        protected virtual ITaskActivityFeedCache TaskActivityFeedCache => null;
        protected virtual IUserCache UserCache => null;

        protected async Task<Task> GetTaskAsync(EntityId id)
        {
            // Example: ids A, A, B, A load A, reuse A, load B, then load A again, since only one
            // task is remembered.
            if (cachedTask == null || cachedTask.Id != id)
            {
                cachedTask = await taskRepository.FindByAsync(id);
            }
            return cachedTask;
        }

        /// <summary>
        /// Resolves the feed by its own id, then the task it belongs to through the single-task
        /// cache above.
        /// </summary>
        protected async Task<Task> GetTaskFromActivityAsync(EntityId id)
        {
            TaskActivityFeed feed = await activityRepository.FindByAsync(id, TaskActivityFeedCache, UserCache);
            return await GetTaskAsync(feed.Source);
        }

        protected virtual IProposalBreakdownStructureCache ProposalBreakdownStructureCache => null;

        private ITaskRepository taskRepository;
        private ITaskActivityRepository activityRepository;
        private ITaskEventInfoRepository eventInfoRepository;

        private IProposalBreakdownStructureRepository pbsRepository;

        #endregion of Access Member Implementation
    }
}
