/*
 * Reports a task id with no matching task, with the message built from Id.Value.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskNotFoundException : EstimatorException
    {
        public TaskNotFoundException(EntityId id) : base(null)
        {
            // Rejecting null here keeps GetMessage from failing, and Id cannot be reassigned from
            // outside afterwards.
            if (id == null) { throw new ArgumentNullException(nameof(id)); }

            Id = id;
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage()
        {
            return $"Task '{Id.Value}' not found.";
        }
    }
}
