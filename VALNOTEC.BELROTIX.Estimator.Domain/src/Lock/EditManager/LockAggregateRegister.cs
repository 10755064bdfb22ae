/*
 * Keeps a fixed list of the entity types that take part in edit locking and answers whether a
 * given aggregate instance or type is on that list.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    public static class LockAggregateRegister
    {
        /// <summary>
        /// The list covers the breakdown structure and its statement-of-work and basis-of-estimate
        /// children, tasks with their children, resource aliases, travel items, and workflow step
        /// overrides.
        /// </summary>
        private readonly static Type[] Lockables = new Type[]
        {
            // Lock for ProposalBreakdownStructure
            typeof(ProposalBreakdownStructure),
            typeof(PBSSOW),
            typeof(PBSBOE),
            typeof(PBSSOWAttachment),
            typeof(PBSBOEAttachment),

            // Lock for Task
            typeof(Task),
            typeof(TaskSOW),
            typeof(TaskSOWAttachment),
            typeof(TaskBOE),
            typeof(TaskBOEAttachment),
            typeof(ResourceAlias),
            typeof(ResourceEstimate),
            typeof(Travel),
            typeof(TravelEstimate),

            typeof(WorkflowStepOverride)
        };



        public static bool IsRegistered(IAggregateRoot aggregate)
        {
            // Compares the exact runtime type, so a subclass of a listed type is not registered,
            // and a null aggregate throws when GetType is called.
            return Lockables.Any(l => l == aggregate.GetType());
        }

        public static bool IsRegistered(Type type)
        {
            return Lockables.Any(l => l == type);
        }
    }
}
