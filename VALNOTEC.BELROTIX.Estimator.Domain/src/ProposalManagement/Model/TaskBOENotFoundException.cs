/*
 * Signals that no task BOE exists for a task id; the base gets null and the text comes from
 * GetMessage, built from Id.Value.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskBOENotFoundException : EstimatorException
    {
        public TaskBOENotFoundException(EntityId id) : base(null)
        {
            // A null id is refused because GetMessage dereferences it.
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public EntityId Id { get; set; }

        protected override string GetMessage()
        {
            return $"Task BOE with TaskId '{Id.Value}' not found.";
        }
    }
}
