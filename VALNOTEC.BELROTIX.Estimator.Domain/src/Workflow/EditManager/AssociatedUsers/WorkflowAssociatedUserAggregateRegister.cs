/*
 * Holds a fixed list of aggregate types that take part in the workflow associated-user edit check,
 * and answers whether an aggregate instance or a type is on it. A match needs exact type equality,
 * so a subclass of a listed type is not registered unless it is listed itself.
 */
using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public static class WorkflowAssociatedUserAggregateRegister
    {
        /// <summary>
        /// Adding a type here brings it under the associated-user check for every edit manager that
        /// consults this register.
        /// </summary>
        private static readonly Type[] workflowTypes = new Type[]
        {
            typeof(ProposalBreakdownStructure),
            typeof(PBSSOW),
            typeof(PBSBOE),
            typeof(PBSSOWAttachment),
            typeof(PBSBOEAttachment),
            typeof(Task),
            typeof(TaskSOW),
            typeof(TaskSOWAttachment),
            typeof(TaskBOE),
            typeof(TaskBOEAttachment),
            typeof(ResourceAlias),
            typeof(ResourceEstimate),
            typeof(Travel),
            typeof(TravelEstimate),
            typeof(EntityLock),
            typeof(WorkflowStepOverride)
        };

        public static bool IsRegistered(IAggregateRoot aggregate)
        {
            // Uses the runtime type, so a null aggregate throws NullReferenceException rather than
            // returning false.
            return workflowTypes.Any(l => l == aggregate.GetType());
        }

        public static bool IsRegistered(Type type)
        {
            // A null type simply matches nothing and returns false.
            return workflowTypes.Any(l => l == type);
        }
    }
}
