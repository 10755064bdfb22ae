/*
 * Reports that a travel expense definition library could not be found for a given id.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using SharedKernel;
    using SharedKernel.Exceptions;
    using SharedKernel.ValueObjects;
    using System;

    public sealed class TravelExpenseLibraryDataNotFoundException : EstimatorException
    {
        public TravelExpenseLibraryDataNotFoundException(EntityId id) : base(null)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public EntityId Id { get; private set; }

        /// <summary>
        /// The message embeds the id's raw value.
        /// </summary>
        protected override string GetMessage()
        {
            return $"Travel Expende Definition Library Data '{Id.Value}' not found.";
        }
    }
}
