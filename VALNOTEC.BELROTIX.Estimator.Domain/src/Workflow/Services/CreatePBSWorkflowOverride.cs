/*
 * Holds one step override request: the step it applies to, the users to associate with it, and an
 * optional due date.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services {
    public sealed class CreatePBSWorkflowOverride {

        public CreatePBSWorkflowOverride(EntityId step,
                                         IEnumerable<EntityId> associatedUsers,
                                         DateTime? dueDate) {
            // Only the step is required and throws when null. A null user list or a missing due
            // date is accepted.
            Step = step ?? throw new ArgumentNullException(nameof(step));
            AssociatedUsers = associatedUsers;
            DueDate = dueDate;
        }

        public EntityId Step { get; }
        public IEnumerable<EntityId> AssociatedUsers { get; }
        public DateTime? DueDate { get; }

    }
}
