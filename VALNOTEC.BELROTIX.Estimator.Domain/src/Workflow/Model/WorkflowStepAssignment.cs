/*
 * Tracks which workflow step a PBS or Task source is currently on, and records a domain event
 * whenever that step changes. The factory methods record a created event, while rebuilding from a
 * snapshot records none. Advance, Reject and Override share one pattern: return early if the
 * target is already the current step, remember the old step, move to the new one, then record the
 * PBS or Task variant of the matching event with the previous step and the optional comment.
 * GetSnapshot flattens the ids to their raw values, and CreateFrom turns a snapshot back into an
 * assignment.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class WorkflowStepAssignment : AggregateRoot
    {
        /// <summary>
        /// The source is the item this assignment belongs to. currentStep is the field that the
        /// three step-moving methods change.
        /// </summary>
        private EntityId source;
        private EntityId currentStep;

        private WorkflowLinkType assignmentType;

        /// <summary>
        /// A null source or a null currentStep throws ArgumentNullException before the type is
        /// checked.
        /// </summary>
        public WorkflowStepAssignment(EntityId id, EntityId source, EntityId currentStep, WorkflowLinkType assignmentType) : base(id)
        {
            this.source = source ?? throw new ArgumentNullException(nameof(source));
            this.currentStep = currentStep ?? throw new ArgumentNullException(nameof(currentStep));

            // Disabled is rejected so every assignment maps to exactly one event family below.
            if (assignmentType == WorkflowLinkType.Disabled)
            {
                throw new InvalidOperationException(nameof(assignmentType));
            }

            this.assignmentType = assignmentType;
        }

        public EntityId Source => source;

        public WorkflowLinkType AssignmentType => assignmentType;

        public EntityId CurrentStep => currentStep;

        public void Advance(EntityId step, StandardText advanceComment = null)
        {
            // Moving to the step already held does nothing and records no event, so repeated calls
            // with the same step produce no duplicate events.
            if (currentStep == step)
            {
                return;
            }

            // The old step is captured before it is overwritten so the event can report the step
            // the assignment came from.
            EntityId previousStep = currentStep;

            currentStep = step;

            // Any type other than PBS is treated as Task, which holds because the constructor
            // refuses Disabled.
            if (AssignmentType == WorkflowLinkType.PBS)
            {
                Record(new PBSWorkflowStepAssignmentAdvanced(this, previousStep, advanceComment));
            }
            else
            {
                Record(new TaskWorkflowStepAssignmentAdvanced(this, previousStep, advanceComment));
            }
        }

        /// <summary>
        /// Works exactly like Advance, except that it records the Rejected event variant.
        /// </summary>
        public void Reject(EntityId step, StandardText rejectComment = null)
        {
            if (currentStep == step)
            {
                return;
            }

            EntityId previousStep = currentStep;

            currentStep = step;

            if (AssignmentType == WorkflowLinkType.PBS)
            {
                Record(new PBSWorkflowStepAssignmentRejected(this, previousStep, rejectComment));
            }
            else
            {
                Record(new TaskWorkflowStepAssignmentRejected(this, previousStep, rejectComment));
            }
        }

        /// <summary>
        /// Works exactly like Advance, except that it records the Overriden event variant.
        /// </summary>
        public void Override(EntityId step, StandardText overrideComment = null)
        {
            if (currentStep == step)
            {
                return;
            }

            EntityId previousStep = currentStep;

            currentStep = step;

            if (AssignmentType == WorkflowLinkType.PBS)
            {
                Record(new PBSWorkflowStepAssignmentOverriden(this, previousStep, overrideComment));
            }
            else
            {
                Record(new TaskWorkflowStepAssignmentOverriden(this, previousStep, overrideComment));
            }
        }

        public WorkflowStepAssignmentSnapshot GetSnapshot()
        {
            WorkflowStepAssignmentSnapshot snapshot = new WorkflowStepAssignmentSnapshot();

            // Each EntityId is unwrapped to its Value, and the link type is copied as it is.
            snapshot.Id = id.Value;
            snapshot.Source = source.Value;
            snapshot.CurrentStep = currentStep.Value;
            snapshot.AssignmentType = assignmentType;

            return snapshot;
        }

        public static class Factory
        {
            /// <summary>
            /// Records WorkflowPBSStepAssignmentCreated, the same event the activity-feed handler
            /// records again for an existing PBS assignment.
            /// </summary>
            public static WorkflowStepAssignment CreatePBS(EntityId id, EntityId source, EntityId currentStep)
            {
                WorkflowStepAssignment assignment = new WorkflowStepAssignment(id, source, currentStep, WorkflowLinkType.PBS);

                assignment.Record(new WorkflowPBSStepAssignmentCreated(assignment));

                return assignment;
            }

            /// <summary>
            /// Task version of CreatePBS, which records the Task created event instead.
            /// </summary>
            public static WorkflowStepAssignment CreateTask(EntityId id, EntityId source, EntityId currentStep)
            {
                WorkflowStepAssignment assignment = new WorkflowStepAssignment(id, source, currentStep, WorkflowLinkType.Task);

                assignment.Record(new WorkflowTaskStepAssignmentCreated(assignment));

                return assignment;
            }

            public static WorkflowStepAssignment CreateFrom(WorkflowStepAssignmentSnapshot snapshot)
            {
                // Snapshot values pass through the constructor, so a stored Disabled type or null ids
                // still throw here.
                return new WorkflowStepAssignment(snapshot.Id, snapshot.Source, snapshot.CurrentStep, snapshot.AssignmentType);
            }
        }
    }
}
