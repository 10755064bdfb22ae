/*
 * Signals that a rate band could not be found, identified either by its id or by its name,
 * whichever constructor was used.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using SharedKernel;
    using SharedKernel.Exceptions;
    using SharedKernel.ValueObjects;
    using System;

    public sealed class RateBandNotFoundException : EstimatorException
    {
        public RateBandNotFoundException(EntityId id) : base(null)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public RateBandNotFoundException(StandardName name) : base(null)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public EntityId Id { get; private set; }

        public StandardName Name { get; private set; }

        /// <summary>
        /// Only one of Name and Id is set, so the name is preferred and the id is the fallback.
        /// </summary>
        protected override string GetMessage()
        {
            var value = Name?.Value ?? Id.Value.ToString();
            return $"Rate Band Data '{value}' not found.";
        }
    }
}
