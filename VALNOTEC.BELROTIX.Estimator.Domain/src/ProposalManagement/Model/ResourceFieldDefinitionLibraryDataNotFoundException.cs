/*
 * Exception raised when a resource field library record for a given id cannot be found; its
 * message embeds that id's Value.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ResourceFieldDefinitionLibraryDataNotFoundException: EstimatorException
    {
        public ResourceFieldDefinitionLibraryDataNotFoundException(EntityId id): base()
        {
            // A null id is rejected here, so GetMessage can read Id.Value without its own null
            // check.
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage()
        {
            return $"Resource Field Definition Library Data '{this.Id.Value}' not found.";
        }
    }
}
