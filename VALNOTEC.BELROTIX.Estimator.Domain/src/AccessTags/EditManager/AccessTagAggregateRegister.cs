/*
 * Keeps a fixed list of aggregate types and tells whether an aggregate or a type is on it.
 * AccessTagEditManager uses the type check to decide which aggregates fall under access-tag
 * editing.
 */
using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.EditManager
{
    public static class AccessTagAggregateRegister
    {
        private static readonly Type[] workflowTypes =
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
            typeof(EntityLock),
		};

        /// <summary>
        /// Compares the runtime type for exact equality, so a subclass of a listed type is not
        /// registered. A null aggregate throws NullReferenceException from GetType.
        /// </summary>
        public static bool IsRegistered(IAggregateRoot aggregate) =>
            workflowTypes.Any(l => l == aggregate.GetType());

        public static bool IsRegistered(Type type) =>
            workflowTypes.Any(l => l == type);
    }
}
