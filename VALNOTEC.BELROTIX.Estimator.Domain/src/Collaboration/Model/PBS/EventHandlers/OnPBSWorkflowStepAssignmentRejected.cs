/*
 * Turns a "PBS workflow step assignment rejected" event into a collaboration record. The PBS named
 * by the assignment's Source is loaded. The data gets the PBS's own name, the proposal-level
 * PBSName, the names of the assignment's current step and the event's previous step, and the
 * optional rejection comment. GetCollaborationEvent then wraps everything as a rejected-activity
 * event. The repositories come from the provider once at construction.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
    public sealed class OnPBSWorkflowStepAssignmentRejected :
        ProposalBreakdownStructureDomainEventHandlerBase<PBSWorkflowStepAssignmentRejected,
            PBSWorkflowStepAssignmentRejectedData>,
        IDomainEventHandler<PBSWorkflowStepAssignmentRejected>
    {
        /// <summary>
        /// Loads the PBS for GetSourceAsync; its result is the source later passed into GetData.
        /// </summary>
        private IProposalBreakdownStructureRepository pbsRepository;
        private IWorkflowStepRepository stepRepository;

        public OnPBSWorkflowStepAssignmentRejected(IServiceProvider provider) : base(provider)
        {
            pbsRepository = provider.GetService<IProposalBreakdownStructureRepository>();
            stepRepository = provider.GetService<IWorkflowStepRepository>();
        }

        protected override async Task<ProposalBreakdownStructure> GetSourceAsync(PBSWorkflowStepAssignmentRejected @event) 
            => await pbsRepository.FindByAsync(@event.Assignment.Source);

        protected override async Task<PBSWorkflowStepAssignmentRejectedData> GetData(ProposalBreakdownStructure source,
            Proposal container, PBSWorkflowStepAssignmentRejected @event)
        {
            var generalInfo = await GetProposalGeneralInfoAsync(container.Id);
            // The PBS's own name and the proposal's PBSName are both stored, taken from the source
            // and from the general info respectively.
            var data = new PBSWorkflowStepAssignmentRejectedData
                { PBS = source.Name.Value, PBSName = generalInfo.PBSName.Value};
            // Each step id costs one awaited repository call, and the two calls run one after the
            // other.
            data.CurrentStep = (await stepRepository.FindByAsync(@event.Assignment.CurrentStep)).Name.ToString();
            data.PreviousStep = (await stepRepository.FindByAsync(@event.PreviousStep)).Name.ToString();
            // Comment stays null when the event carries no comment.
            data.Comment = @event.Comment?.Value;
            return data;
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            return new PBSActivityWorkflowStepAssignmentRejected(
                args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
