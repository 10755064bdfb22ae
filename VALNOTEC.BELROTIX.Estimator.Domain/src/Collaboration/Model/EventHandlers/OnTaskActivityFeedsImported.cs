/*
 * Handles a batch of task imports. The class registers for TaskActivityFeedsImported, while its
 * hooks take one TaskActivityFeedImported each. For every inner import it resolves the structure
 * of the imported task and records the task, structure and PBS names as TaskImportedData. It also
 * builds a ProposalBreakdownStructureActivityTaskImported feed event. Five cache members of the
 * base are overridden, and each resolves its service from Provider on read.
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
    public class OnTaskActivityFeedsImported : ProposalBreakdownStructureBatchDomainEventHandlerBase<TaskActivityFeedsImported, TaskActivityFeedImported, TaskImportedData>, IDomainEventHandler<TaskActivityFeedsImported>
    {
        public OnTaskActivityFeedsImported(IServiceProvider provider)
            : base(provider)
        {
        }


        protected override async Task<ProposalBreakdownStructure> GetSourceAsync(TaskActivityFeedImported innerEvent)
        {
            // The imported task's own structure reference selects the source, so imports into
            // different structures in one batch get different sources.
            return await GetProposalBreakdownStructureAsync(innerEvent.Task.ProposalBreakdownStructure);
        }


        protected override async Task<TaskImportedData> GetData(ProposalBreakdownStructure source, Proposal container, TaskActivityFeedImported innerEvent)
        {
            // A general-info lookup runs per inner event, keyed by the container proposal's Id.
            var generalInfo = await GetProposalGeneralInfoAsync(container.Id);

            return new TaskImportedData
            {
                Task = innerEvent.Task.Name.Value,
                PBS = source.Name.Value,
                PBSName = generalInfo.PBSName.Value
            };
        }


        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Built from args rather than from the data object, so it carries the task object
            // itself, not only its name.
            return new ProposalBreakdownStructureActivityTaskImported(args.Source, args.User.Name, args.EventInfo, args.Event.Task, args.Proposal);
        }


        /// <summary>
        /// Each read calls Provider.GetService anew; none of these five properties caches the
        /// resolved service in a field.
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
