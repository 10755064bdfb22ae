/*
 * Maps an aggregate root to its workflow aggregate kind. The mapped types are PBS structures and
 * tasks together with their BOE and SOW documents and attachments, resource aliases and estimates,
 * travel and travel estimates, entity locks and workflow step overrides. Types are compared by
 * exact equality against the runtime type, and any type not listed yields null.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public static class WorkflowHelpers
    {
        public static class AggregateType
        {
            public static WorkflowAggregateType? GetType(AggregateRoot aggregate)
            {
                // Uses the runtime type, so a reference typed as AggregateRoot still resolves to
                // its concrete kind.
                return GetType(aggregate.GetType());
            }

            public static WorkflowAggregateType? GetType(Type type)
            {
                if (type == typeof(ProposalBreakdownStructure))
                    return WorkflowAggregateType.PBS;
                if (type == typeof(PBSBOE))
                    return WorkflowAggregateType.PBSBOE;
                if (type == typeof(PBSSOW))
                    return WorkflowAggregateType.PBSSOW;
                if (type == typeof(PBSBOEAttachment))
                    return WorkflowAggregateType.PBSBOEAttachment;
                if (type == typeof(PBSSOWAttachment))
                    return WorkflowAggregateType.PBSSOWAttachment;
                if (type == typeof(Task))
                    return WorkflowAggregateType.Task;
                if (type == typeof(TaskBOE))
                    return WorkflowAggregateType.TaskBOE;
                if (type == typeof(TaskSOW))
                    return WorkflowAggregateType.TaskSOW;
                if (type == typeof(TaskBOEAttachment))
                    return WorkflowAggregateType.TaskBOEAttachment;
                if (type == typeof(TaskSOWAttachment))
                    return WorkflowAggregateType.TaskSOWAttachment;
                // These kinds are named Alias and Estimate, while LockHelpers names the same types
                // Alias and ResourceEstimate, so the two enums cannot be matched up by member
                // name.
                if (type == typeof(ResourceAlias))
                    return WorkflowAggregateType.Alias;
                if (type == typeof(ResourceEstimate))
                    return WorkflowAggregateType.Estimate;
                if (type == typeof(Travel))
                    return WorkflowAggregateType.Trip;
                if (type == typeof(TravelEstimate))
                    return WorkflowAggregateType.TravelEstimate;
                // Entity locks have a workflow kind of their own, although LockHelpers gives them
                // no lock kind.
                if (type == typeof(EntityLock))
                    return WorkflowAggregateType.LockEntity;
                if (type == typeof(WorkflowStepOverride))
                    return WorkflowAggregateType.WorkflowStepOverride;

                // Null means the type takes no part in workflow; callers must handle it.
                return null;
            }
        }
    }
}
