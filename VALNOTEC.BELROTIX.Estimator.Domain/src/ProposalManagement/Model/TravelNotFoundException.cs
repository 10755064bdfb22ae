/*
 * Not-found error for a travel entry looked up by id. A null id throws, and the message comes from
 * GetMessage rather than from the base constructor.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TravelNotFoundException : EstimatorException
    {
        public TravelNotFoundException(EntityId id)
            : base(null)
        {
            if (id == null) {
                throw new ArgumentNullException(nameof(id));
            }

            Id = id;
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage() {
            // Id is guaranteed non-null by the constructor, so reading Id.Value here is safe; the
            // label is the literal "Travel" from nameof.
            return $"{nameof(Travel)} '{Id.Value}' not found";
        }
    }
}
