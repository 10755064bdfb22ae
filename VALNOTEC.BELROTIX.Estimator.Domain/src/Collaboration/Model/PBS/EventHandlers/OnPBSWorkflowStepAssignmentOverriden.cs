/*
 * Turns a "PBS workflow step assignment overridden" event into a collaboration record. The PBS is
 * found through the assignment's Source. The data gets that PBS's name, the PBSName from the
 * proposal's general info, the current and previous step names, and an optional comment. These are
 * then wrapped in an overridden-activity collaboration event. The shape matches the advanced and
 * rejected handlers and differs only in its event, data and activity types.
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
    public sealed class OnPBSWorkflowStepAssignmentOverriden :
        ProposalBreakdownStructureDomainEventHandlerBase<PBSWorkflowStepAssignmentOverriden,
            PBSWorkflowStepAssignmentOverridenData>,
        IDomainEventHandler<PBSWorkflowStepAssignmentOverriden>
    {
        private IProposalBreakdownStructureRepository pbsRepository;
        private IWorkflowStepRepository stepRepository;

        public OnPBSWorkflowStepAssignmentOverriden(IServiceProvider provider) : base(provider)
        {
            pbsRepository = provider.GetService<IProposalBreakdownStructureRepository>();
            // Serves both step lookups in GetData, one for the assignment's current step and one
            // for the event's previous step.
            stepRepository = provider.GetService<IWorkflowStepRepository>();
        }

        protected override async Task<ProposalBreakdownStructure> GetSourceAsync(PBSWorkflowStepAssignmentOverriden @event) 
            => await pbsRepository.FindByAsync(@event.Assignment.Source);

        protected override async Task<PBSWorkflowStepAssignmentOverridenData> GetData(ProposalBreakdownStructure source,
            Proposal container, PBSWorkflowStepAssignmentOverriden @event)
        {
            // The proposal passed in as container is what supplies the general info and its
            // PBSName.
            var generalInfo = await GetProposalGeneralInfoAsync(container.Id);
            var data = new PBSWorkflowStepAssignmentOverridenData
                { PBS = source.Name.Value, PBSName = generalInfo.PBSName.Value};
            data.CurrentStep = (await stepRepository.FindByAsync(@event.Assignment.CurrentStep)).Name.ToString();
            // PreviousStep is a property of the event, not of the assignment, because the
            // assignment already points at the step it was overridden to.
            data.PreviousStep = (await stepRepository.FindByAsync(@event.PreviousStep)).Name.ToString();
            // The null-conditional operator keeps an override without a comment from failing.
            data.Comment = @event.Comment?.Value;
            return data;
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            return new PBSActivityWorkflowStepAssignmentOverriden(
                args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
