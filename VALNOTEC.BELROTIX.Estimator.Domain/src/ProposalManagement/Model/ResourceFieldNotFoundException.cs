/*
 * Exception raised when a resource field cannot be found, identified either by id or by name.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ResourceFieldNotFoundException : EstimatorException
    {
        public ResourceFieldNotFoundException(EntityId id) : base()
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public ResourceFieldNotFoundException(StandardName name) : base()
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public EntityId Id { get; private set; }
        public StandardName Name { get; private set; }

        /// <summary>
        /// Each constructor sets only one of Name and Id, so the message shows the name when one
        /// was given and otherwise the id.
        /// </summary>
        protected override string GetMessage() 
            => $"Resource Field Data '{Name?.Value ?? Id.Value.ToString()}' not found.";
    }
}
