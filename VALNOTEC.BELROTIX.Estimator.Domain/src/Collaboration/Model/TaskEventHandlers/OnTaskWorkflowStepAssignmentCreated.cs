/*
 * Records the creation of a workflow step assignment for a task. Repositories for tasks and
 * workflow steps are resolved once in the constructor. The task is loaded from the assignment's
 * Source. The payload pairs the task name with the name of the assignment's current step. The
 * activity event is built from the shared arguments only, so the step name lives only in the data.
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
    public sealed class OnTaskWorkflowStepAssignmentCreated : TaskDomainEventHandlerBase<WorkflowTaskStepAssignmentCreated, TaskWorkflowStepAssignmentCreatedData>, IDomainEventHandler<WorkflowTaskStepAssignmentCreated>
    {
        /// <summary>
        /// These are resolved once from the provider when the handler is built, not on each call.
        /// </summary>
        private ITaskRepository taskRepository;
        private IWorkflowStepRepository stepRepository;

        public OnTaskWorkflowStepAssignmentCreated(IServiceProvider provider) : base(provider)
        {
            taskRepository = provider.GetService<ITaskRepository>();
            stepRepository = provider.GetService<IWorkflowStepRepository>();
        }

        protected override async Task<ProposalManagement.Model.Task> GetSourceAsync(WorkflowTaskStepAssignmentCreated @event)
        {
            // The assignment's Source refers to the task, so the task is loaded from the
            // repository by that reference.
            return await taskRepository.FindByAsync(@event.Assignment.Source);
        }

        protected override async Task<TaskWorkflowStepAssignmentCreatedData> GetData(ProposalManagement.Model.Task source, ProposalBreakdownStructure container, WorkflowTaskStepAssignmentCreated @event)
        {
            return new TaskWorkflowStepAssignmentCreatedData
            {
                Task = source.Name,
                CurrentStep = (await stepRepository.FindByAsync(@event.Assignment.CurrentStep)).Name.ToString()
            };
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The collaboration event type is TaskWorkflowStepAssignmentCreated, while the handled
            // domain event is WorkflowTaskStepAssignmentCreated.
            return new TaskWorkflowStepAssignmentCreated(args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
