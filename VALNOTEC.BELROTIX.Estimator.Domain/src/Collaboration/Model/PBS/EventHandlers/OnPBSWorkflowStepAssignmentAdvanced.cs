/*
 * Turns a "PBS workflow step assignment advanced" event into a collaboration record.
 * GetSourceAsync loads the PBS that the assignment's Source points at. GetData fills a data object
 * with that PBS's name, the PBSName from the containing proposal's general info, the names of the
 * current and previous workflow steps, and the optional comment. GetCollaborationEvent builds the
 * activity event from the arguments the base handler supplies. Both repositories are resolved once
 * in the constructor and reused for every event.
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
    public sealed class OnPBSWorkflowStepAssignmentAdvanced :
        ProposalBreakdownStructureDomainEventHandlerBase<PBSWorkflowStepAssignmentAdvanced,
            PBSWorkflowStepAssignmentAdvancedData>,
        IDomainEventHandler<PBSWorkflowStepAssignmentAdvanced>
    {
        private IProposalBreakdownStructureRepository pbsRepository;
        /// <summary>
        /// Used twice per event in GetData to turn step ids into display names.
        /// </summary>
        private IWorkflowStepRepository stepRepository;

        public OnPBSWorkflowStepAssignmentAdvanced(IServiceProvider provider) : base(provider)
        {
            pbsRepository = provider.GetService<IProposalBreakdownStructureRepository>();
            stepRepository = provider.GetService<IWorkflowStepRepository>();
        }

        protected override async Task<ProposalBreakdownStructure> GetSourceAsync(PBSWorkflowStepAssignmentAdvanced @event) 
            => await pbsRepository.FindByAsync(@event.Assignment.Source);

        protected override async Task<PBSWorkflowStepAssignmentAdvancedData> GetData(ProposalBreakdownStructure source,
            Proposal container, PBSWorkflowStepAssignmentAdvanced @event)
        {
            // General info is fetched by the container's id, so PBS and PBSName come from two
            // different records.
            var generalInfo = await GetProposalGeneralInfoAsync(container.Id);
            var data = new PBSWorkflowStepAssignmentAdvancedData
                { PBS = source.Name.Value, PBSName = generalInfo.PBSName.Value};
            // The current step is read from the assignment, but the previous step is read from the
            // event itself, so each takes its own repository lookup.
            data.CurrentStep = (await stepRepository.FindByAsync(@event.Assignment.CurrentStep)).Name.ToString();
            data.PreviousStep = (await stepRepository.FindByAsync(@event.PreviousStep)).Name.ToString();
            // A missing comment leaves Comment null instead of throwing.
            data.Comment = @event.Comment?.Value;
            return data;
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            return new PBSActivityWorkflowStepAssignmentAdvanced(
                args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
