/*
 * Turns a task-created event into an activity-feed entry on the proposal breakdown structure of
 * the new task. GetSourceAsync resolves the structure from the task's reference. GetData gathers
 * the task name, the structure name and the proposal-level PBSName. GetCollaborationEvent builds
 * the feed event from the args handed to it by the base class.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public class OnTaskActivityFeedCreated : ProposalBreakdownStructureDomainEventHandlerBase<TaskActivityFeedCreated, TaskCreatedData>, IDomainEventHandler<TaskActivityFeedCreated>
    {
        public OnTaskActivityFeedCreated(IServiceProvider provider)
            : base(provider)
        {
        }


        protected override async Task<ProposalBreakdownStructure> GetSourceAsync(TaskActivityFeedCreated @event)
        {
            // The source structure is found through the created task itself, so the entry belongs
            // to that task's structure.
            return await GetProposalBreakdownStructureAsync(@event.Task.ProposalBreakdownStructure);
        }


        protected override async Task<TaskCreatedData> GetData(ProposalBreakdownStructure source, Proposal container, TaskActivityFeedCreated @event)
        {
            // One general-info lookup per event supplies PBSName, which is shared by the whole
            // proposal rather than held by the structure.
            var generalInfo = await GetProposalGeneralInfoAsync(container.Id);

            return new TaskCreatedData
            {
                Task = @event.Task.Name.Value,
                PBS = source.Name.Value,
                PBSName = generalInfo.PBSName.Value
            };
        }


        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Only one task is passed here, whereas the copy handler passes both FromTask and
            // Task.
            return new ProposalBreakdownStructureActivityTaskCreated(args.Source, args.User.Name, args.EventInfo, args.Event.Task, args.Proposal);
        }
    }
}
