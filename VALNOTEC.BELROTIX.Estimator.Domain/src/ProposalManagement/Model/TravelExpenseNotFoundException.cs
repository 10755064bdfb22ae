/*
 * Not-found error for a travel expense, looked up either by id or by name. Each constructor sets
 * just one of Id or Name and null-checks it. The base is given null, and the text comes from
 * GetMessage.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TravelExpenseNotFoundException : EstimatorException
    {
        public TravelExpenseNotFoundException(EntityId id)
            : base(null)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public TravelExpenseNotFoundException(StandardName name)
            : base(null)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public EntityId Id { get; private set; }

        public StandardName Name { get; private set; }

        /// <summary>
        /// Prefers the name, falling back to the id. An instance built from an id has a null Name,
        /// so its message uses Id.Value.ToString(). One built from a name never touches Id.
        /// </summary>
        protected override string GetMessage() {
            return $"Travel Expense '{Name?.Value ?? Id.Value.ToString()}' not found";
        }
    }
}
