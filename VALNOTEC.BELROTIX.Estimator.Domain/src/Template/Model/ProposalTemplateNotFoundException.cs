/*
 * Signals that no proposal template exists for a given id. The id is required and kept in Id, and
 * the message puts the text of Id.Value inside single quotes after the words Proposal Template.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Model
{
    public sealed class ProposalTemplateNotFoundException
        : EstimatorException
    {
        public ProposalTemplateNotFoundException(EntityId id)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage()
        {
            return $"Proposal Template'{Id.Value.ToString()}' not found";
        }
    }
}
