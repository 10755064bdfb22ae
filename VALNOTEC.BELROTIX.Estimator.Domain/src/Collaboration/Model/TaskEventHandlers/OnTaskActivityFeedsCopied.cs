/*
 * Handles a TaskActivityFeedsCopied batch event through a batch handler base whose per-item type
 * is TaskActivityFeedCopied, so each hook here receives a single copied-task event. The hooks
 * match the single-event handler: source and feed come from the item, GetData adds the PBS name
 * from the proposal's general info, and each item yields a TaskActivityCopied event. The five
 * cache properties resolve their services from Provider.
 */
using System;
using System.Threading.Tasks;

using TaskActivityCopiedEvents = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.TaskEventHandlers
{
    public class OnTaskActivityFeedsCopied
        : TaskBatchDomainEventHandlerBase<Collaboration.Model.DomainEvents.TaskActivityFeedsCopied, Collaboration.Model.DomainEvents.TaskActivityFeedCopied, TaskCopiedData>,
          IDomainEventHandler<Collaboration.Model.DomainEvents.TaskActivityFeedsCopied>
    {
        public OnTaskActivityFeedsCopied(IServiceProvider provider) : base(provider) { }

        protected override Task<Task> GetSourceAsync(Collaboration.Model.DomainEvents.TaskActivityFeedCopied @event) =>
            global::System.Threading.Tasks.Task.FromResult(@event.Task);

        protected override Task<TaskActivityFeed> GetActivityAsync(Task source, Collaboration.Model.DomainEvents.TaskActivityFeedCopied @event) =>
            global::System.Threading.Tasks.Task.FromResult(@event.ActivityFeed);

        /// <summary>
        /// Runs once per item and each time awaits the general info of the container's proposal for
        /// its PBSName. The task names come from the item event.
        /// </summary>
        protected override async Task<TaskCopiedData> GetData(Task source, ProposalBreakdownStructure container, Collaboration.Model.DomainEvents.TaskActivityFeedCopied @event)
        {
            var info = await GetProposalGeneralInfoAsync(container.Proposal);

            return new TaskCopiedData
                {
                    FromTask = @event.FromTask.Name.Value,
                    Task = @event.Task.Name.Value,

                    PBS = container.Name.Value,
                    PBSName = info.PBSName.Value
                };
        }

        /// <summary>
        /// Built per item from its original and new tasks, plus the user name, event info and
        /// proposal in args.
        /// </summary>
        protected override TaskActivityCopiedEvents.CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args) =>
            new TaskActivityCopiedEvents.TaskActivityCopied(args.Event.FromTask, args.Event.Task,
                args.User.Name, args.EventInfo, args.Proposal);

        /// <summary>
        /// Expression-bodied, so each read calls Provider.GetService again instead of holding one
        /// instance. The same holds for the four cache properties below.
        /// </summary>
        protected override IProposalBreakdownStructureCache ProposalBreakdownStructureCache =>
            Provider.GetService<IProposalBreakdownStructureCache>();

        protected override IProposalCache ProposalCache =>
            Provider.GetService<IProposalCache>();

        protected override IProposalGeneralInfoCache ProposalGeneralInfoCache =>
            Provider.GetService<IProposalGeneralInfoCache>();

        protected override ITaskActivityFeedCache TaskActivityFeedCache =>
            Provider.GetService<ITaskActivityFeedCache>();

        protected override IUserCache UserCache =>
            Provider.GetService<IUserCache>();
    }
}
