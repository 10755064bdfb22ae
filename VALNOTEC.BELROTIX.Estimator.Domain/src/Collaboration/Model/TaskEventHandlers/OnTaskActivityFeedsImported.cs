/*
 * Handles the batch event TaskActivityFeedsImported, whose hooks each receive one contained
 * TaskActivityFeedImported item rather than the batch. Per item, the task and its feed are taken
 * from that item event, and the proposal general info is fetched to fill the PBS name. The hooks
 * match the single-import handler, and both build the same kind of collaboration event. This class
 * also overrides the cache properties, so the batch base gets its proposal, general info, PBS,
 * activity feed and user caches from the service provider.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.TaskEventHandlers
{
    public sealed class OnTaskActivityFeedsImported :
        TaskBatchDomainEventHandlerBase<TaskActivityFeedsImported, 
            TaskActivityFeedImported, 
            TaskImportedData>,
        IDomainEventHandler<TaskActivityFeedsImported>
    {
        public OnTaskActivityFeedsImported(IServiceProvider provider)
            : base(provider)
        {}

        /// <summary>
        /// The parameter is one item of the batch, not the batch event, and the task is read from
        /// it directly.
        /// </summary>
        protected override Task<Task> GetSourceAsync(TaskActivityFeedImported @event)
        {
            return global::System.Threading.Tasks.Task.FromResult(@event.Task);
        }

        /// <summary>
        /// Returns the item's own feed; the task argument is not used.
        /// </summary>
        protected override Task<TaskActivityFeed> GetActivityAsync(Task source, TaskActivityFeedImported @event)
        {
            return global::System.Threading.Tasks.Task.FromResult(@event.ActivityFeed);
        }

        protected override async Task<TaskImportedData> GetData(Task source, ProposalBreakdownStructure container, TaskActivityFeedImported @event)
        {
            // Runs once per item, so each item fetches general info through its container's
            // proposal.
            var generalInfo = await GetProposalGeneralInfoAsync(container.Proposal);
            return new TaskImportedData
            {
                Task = @event.Task.Name,
                PBS = container.Name.Value,
                PBSName = generalInfo.PBSName.Value
            };
        }

        /// <summary>
        /// Builds the same TaskActivityImported type as the single-event handler, so batch and
        /// single imports record the same kind of collaboration event.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            return new TaskActivityImported(args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }

        /// <summary>
        /// Each cache property calls Provider.GetService on every read, so the handler holds no
        /// instance between reads.
        /// </summary>
        protected override IProposalCache ProposalCache => Provider.GetService<IProposalCache>();

        protected override IProposalGeneralInfoCache ProposalGeneralInfoCache => Provider.GetService<IProposalGeneralInfoCache>();

        protected override IProposalBreakdownStructureCache ProposalBreakdownStructureCache => Provider.GetService<IProposalBreakdownStructureCache>();

        protected override ITaskActivityFeedCache TaskActivityFeedCache => Provider.GetService<ITaskActivityFeedCache>();

        protected override IUserCache UserCache => Provider.GetService<IUserCache>();
    }
}
