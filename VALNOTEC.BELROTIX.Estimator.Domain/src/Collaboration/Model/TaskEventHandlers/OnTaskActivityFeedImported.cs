/*
 * Turns one TaskActivityFeedImported domain event into a TaskActivityImported collaboration event.
 * The imported task and its activity feed both come straight from the event, so neither is looked
 * up. The only lookup is the proposal general info, used to fill the PBS name in the recorded
 * data. The overrides are hooks of the generic task handler base, which passes in the container
 * and the collaboration event arguments.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.TaskEventHandlers
{
    public sealed class OnTaskActivityFeedImported :
        TaskDomainEventHandlerBase<TaskActivityFeedImported, 
            TaskImportedData>,
        IDomainEventHandler<TaskActivityFeedImported>
    {
        public OnTaskActivityFeedImported(IServiceProvider provider)
            : base(provider)
        {}

        /// <summary>
        /// The task comes straight from the event; Task.FromResult only wraps it because the hook's
        /// signature is asynchronous.
        /// </summary>
        protected override Task<Task> GetSourceAsync(TaskActivityFeedImported @event)
        {
            return global::System.Threading.Tasks.Task.FromResult(@event.Task);
        }

        /// <summary>
        /// Returns the feed carried by the event itself; the source parameter is not consulted.
        /// </summary>
        protected override Task<TaskActivityFeed> GetActivityAsync(Task source, TaskActivityFeedImported @event)
        {
            return global::System.Threading.Tasks.Task.FromResult(@event.ActivityFeed);
        }

        protected override async Task<TaskImportedData> GetData(Task source, ProposalBreakdownStructure container, TaskActivityFeedImported @event)
        {
            // The general info is found through the container's proposal. PBS is the container's
            // own name, while PBSName comes from that general info, so the two fields hold
            // different values.
            var generalInfo = await GetProposalGeneralInfoAsync(container.Proposal);
            return new TaskImportedData
            {
                Task = @event.Task.Name,
                PBS = container.Name.Value,
                PBSName = generalInfo.PBSName.Value
            };
        }

        /// <summary>
        /// The argument type is the nested CollaborationEventArgs of the full generic base, written
        /// out in full; it supplies the task, acting user, event info and proposal.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent(ProposalDomainEventHandlerBase<TaskActivityFeedImported, TaskActivityFeed, TaskEventInfo, Task, ProposalBreakdownStructure, TaskImportedData>.CollaborationEventArgs args)
        {
            return new TaskActivityImported(args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
