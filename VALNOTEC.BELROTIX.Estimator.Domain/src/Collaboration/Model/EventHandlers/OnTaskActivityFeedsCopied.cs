/*
 * Handles a batch of task copies. The class registers for TaskActivityFeedsCopied, but its hooks
 * take one TaskActivityFeedCopied each, so names and feed events are built per inner copy. The
 * hook bodies match the single-copy handler. The class also overrides five cache members of its
 * base. Each of them resolves its service from Provider when read.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public class OnTaskActivityFeedsCopied : ProposalBreakdownStructureBatchDomainEventHandlerBase<
        TaskActivityFeedsCopied,
        TaskActivityFeedCopied,
        TaskCopiedData>, IDomainEventHandler<TaskActivityFeedsCopied>
    {
        public OnTaskActivityFeedsCopied(IServiceProvider provider)
            : base(provider)
        {
        }


        protected override async Task<ProposalBreakdownStructure> GetSourceAsync(TaskActivityFeedCopied innerEvent)
        {
            // Source comes from the copy target's structure reference, not from FromTask.
            return await GetProposalBreakdownStructureAsync(innerEvent.Task.ProposalBreakdownStructure);
        }


        protected override async Task<TaskCopiedData> GetData(ProposalBreakdownStructure source, Proposal container, TaskActivityFeedCopied innerEvent)
        {
            // The general info is looked up again for every inner event, even when several copies
            // share one container.
            var generalInfo = await GetProposalGeneralInfoAsync(container.Id);

            // FromTask, Task and PBS are read from the inner event and source; PBSName is read
            // from the proposal's general info.
            return new TaskCopiedData
            {
                FromTask = innerEvent.FromTask.Name.Value,
                Task = innerEvent.Task.Name.Value,
                PBS = source.Name.Value,
                PBSName = generalInfo.PBSName.Value
            };
        }


        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            return new ProposalBreakdownStructureActivityTaskCopied(args.Source, args.User.Name, args.EventInfo, args.Event.FromTask, args.Event.Task, args.Proposal);
        }


        /// <summary>
        /// Expression-bodied, so every read calls Provider.GetService again instead of keeping a
        /// field; the same holds for the four cache properties below.
        /// </summary>
        protected override IProposalBreakdownStructureActivityFeedCache ProposalBreakdownStructureActivityFeedCache =>
            Provider.GetService<IProposalBreakdownStructureActivityFeedCache>();


        protected override IProposalBreakdownStructureCache ProposalBreakdownStructureCache =>
            Provider.GetService<IProposalBreakdownStructureCache>();


        protected override IUserCache UserCache =>
            Provider.GetService<IUserCache>();


        protected override IProposalCache ProposalCache =>
            Provider.GetService<IProposalCache>();


        protected override IProposalGeneralInfoCache ProposalGeneralInfoCache =>
            Provider.GetService<IProposalGeneralInfoCache>();
    }
}
