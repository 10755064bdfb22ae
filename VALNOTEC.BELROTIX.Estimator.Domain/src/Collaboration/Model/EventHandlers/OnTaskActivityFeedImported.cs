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
    /// <summary>
    /// Single-event import handler; it keeps the same data and event shape as the batch import
    /// handler.
    /// </summary>
    public class OnTaskActivityFeedImported : ProposalBreakdownStructureDomainEventHandlerBase<TaskActivityFeedImported, TaskImportedData>, IDomainEventHandler<TaskActivityFeedImported>
    {
        public OnTaskActivityFeedImported(IServiceProvider provider)
            : base(provider)
        {
        }


        protected override async Task<ProposalBreakdownStructure> GetSourceAsync(TaskActivityFeedImported @event)
        {
            return await GetProposalBreakdownStructureAsync(@event.Task.ProposalBreakdownStructure);
        }


        /// <summary>
        /// General info is looked up by the container proposal's id to get the label.
        /// </summary>
        protected override async Task<TaskImportedData> GetData(ProposalBreakdownStructure source, Proposal container, TaskActivityFeedImported @event)
        {
            var generalInfo = await GetProposalGeneralInfoAsync(container.Id);

            return new TaskImportedData
            {
                Task = @event.Task.Name.Value,
                PBS = source.Name.Value,
                PBSName = generalInfo.PBSName.Value
            };
        }


        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            return new ProposalBreakdownStructureActivityTaskImported(args.Source, args.User.Name, args.EventInfo, args.Event.Task, args.Proposal);
        }
    }
}
