/*
 * Records a task moving from one workflow step to the next. The handler looks up the task and both
 * steps through repositories it resolves once, in its constructor. The payload holds the task
 * name, the names of the current and previous steps, and an optional comment. Only the shared
 * arguments reach the TaskActivityWorkflowStepAssignmentAdvanced event, so the step names live
 * only in the data.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.TaskEventHandlers
{
    public sealed class OnTaskWorkflowStepAssignmentAdvanced : TaskDomainEventHandlerBase<TaskWorkflowStepAssignmentAdvanced, TaskWorkflowStepAssignmentAdvancedData>, IDomainEventHandler<TaskWorkflowStepAssignmentAdvanced>
    {
        /// <summary>
        /// These fields are set once in the constructor and reused by every lookup in this handler.
        /// </summary>
        private ITaskRepository taskRepository;
        private IWorkflowStepRepository stepRepository;

        public OnTaskWorkflowStepAssignmentAdvanced(IServiceProvider provider) : base(provider)
        {
            taskRepository = provider.GetService<ITaskRepository>();
            stepRepository = provider.GetService<IWorkflowStepRepository>();
        }

        protected override async Task<ProposalManagement.Model.Task> GetSourceAsync(TaskWorkflowStepAssignmentAdvanced @event)
        {
            // The assignment's Source is the reference to the task that owns the workflow
            // assignment.
            return await taskRepository.FindByAsync(@event.Assignment.Source);
        }

        protected override async Task<TaskWorkflowStepAssignmentAdvancedData> GetData(ProposalManagement.Model.Task source, ProposalBreakdownStructure container, TaskWorkflowStepAssignmentAdvanced @event)
        {
            return new TaskWorkflowStepAssignmentAdvancedData
            {
                Task = source.Name,
                CurrentStep = (await stepRepository.FindByAsync(@event.Assignment.CurrentStep)).Name.ToString(),
                PreviousStep = (await stepRepository.FindByAsync(@event.PreviousStep)).Name.ToString(),
                Comment = @event.Comment?.Value,
            };
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            return new TaskActivityWorkflowStepAssignmentAdvanced(args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
