/*
 * Exception carrying the id of a task SOW that was not found. A null id is rejected, and the
 * message labels Id.Value as a TaskId.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskSOWNotFoundException : EstimatorException
    {
        public TaskSOWNotFoundException(EntityId id)
        {
            Id = id ?? throw new ArgumentNullException("id");
        }

        public EntityId Id { get; set; }

        protected override string GetMessage()
        {
            return $"Task SOW with TaskId '{Id.Value}' not found.";
        }
    }
}
