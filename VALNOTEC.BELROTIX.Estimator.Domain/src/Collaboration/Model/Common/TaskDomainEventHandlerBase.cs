/*
 * Turns single events whose source is a task into stored task event records. The proposal is
 * loaded by the task's Proposal id, and the task's breakdown structure is the container. Unlike
 * the batch version, each repository is resolved from the provider at the moment it is used. No
 * caches are passed, nothing is remembered between calls, and each record is written on its own
 * through SaveEvent.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common
{
    public abstract class TaskDomainEventHandlerBase<TEvent, TData>
        : ProposalDomainEventHandlerBase<TEvent, TaskActivityFeed, TaskEventInfo, Task, ProposalBreakdownStructure, TData>
        where TEvent : DomainEvent
        where TData : EventData
    {
        #region Ctor
        public TaskDomainEventHandlerBase(IServiceProvider provider) : base(provider)
        {
        }
        #endregion of Ctor


        #region Base Member Implementation
        /// <summary>
        /// Both cache arguments are null, so feed and user lookups always go to the repository.
        /// </summary>
        protected override async Task<TaskActivityFeed> GetActivityAsync(Task source, TEvent @event) => await Provider.GetService<ITaskActivityRepository>().FindBySourceAsync(source.Id, null, null);
        protected override async Task<Proposal> GetProposalAsync(Task source, TEvent @event) => await GetProposalAsync(source.Proposal);
        protected override async Task<ProposalBreakdownStructure> GetContainerAsync(Task source, TEvent @event) => await Provider.GetService<IProposalBreakdownStructureRepository>().FindByAsync(source.ProposalBreakdownStructure);

        protected override TaskEventInfo Create(TaskActivityFeed activity, UserInfo user, TData data, ZoneTimestamp timestamp)
        {
            return TaskEventInfo.Factory.Create(EntityId.NextId(), activity.Id, user, data, timestamp);
        }

        protected override void SaveEvent(TaskEventInfo eventInfo)
        {
            Provider.GetService<ITaskEventInfoRepository>().Create(eventInfo);
        }
        #endregion of Base Member Implementation


        #region Access Managememt
        /// <summary>
        /// Every call queries the repository; there is no remembered task as in the batch handler.
        /// </summary>
        protected async Task<Task> GetTaskAsync(EntityId id) => await Provider.GetService<ITaskRepository>().FindByAsync(id);
        /// <summary>
        /// Loads the feed by its own id, then the task named by the feed's Source.
        /// </summary>
        protected async Task<Task> GetTaskFromActivityAsync(EntityId id)
        {
            var feed = await Provider.GetService<ITaskActivityRepository>().FindByAsync(id, null, null);
            return await GetTaskAsync(feed.Source);
        }
        #endregion of Access Member Implementation
    }
}
