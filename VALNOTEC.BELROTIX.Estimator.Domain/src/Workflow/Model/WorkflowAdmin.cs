/*
 * Wraps the user id of a workflow admin as a value object. A null id throws, and that id is the
 * only attribute it yields to its ValueObject base.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class WorkflowAdmin : ValueObject<WorkflowAdmin>
    {
        private readonly EntityId user;
        
        public WorkflowAdmin(EntityId user) => this.user = user ?? throw new ArgumentNullException(nameof(user));

        public EntityId User => user;

		protected override IEnumerable<object> GetValueObjectAttributes()
		{
			yield return this.user;
		}
	}
}
