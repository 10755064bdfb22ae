/*
 * Reports a resource library that could not be found. It keeps the required id and builds its
 * message from that id on demand, instead of passing a message to the base.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ResourceLibraryDataNotFoundException : EstimatorException
    {
        public ResourceLibraryDataNotFoundException(EntityId id)
            : base((string)null)
        {
            Id = id ?? throw new System.ArgumentNullException(nameof(id));
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage() { return $"Resource Library Data '{Id.Value.ToString()}' not found."; }
    }
}
