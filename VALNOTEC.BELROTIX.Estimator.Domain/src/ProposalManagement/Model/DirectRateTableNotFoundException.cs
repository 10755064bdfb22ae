/*
 * Reports a direct rate table that could not be found, identified either by id or by name
 * depending on which constructor was used; the message prefers the name and falls back to the id.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class DirectRateTableNotFoundException : EstimatorException
    {
        public DirectRateTableNotFoundException(EntityId id)
            : base()
        {
            this.Id = id
                ?? throw new ArgumentNullException(nameof(id));
        }

        public DirectRateTableNotFoundException(StandardName name)
            : base()
        {
            this.Name = name
                ?? throw new ArgumentNullException(nameof(name));
        }

        public EntityId Id { get; private set; }

        public StandardName Name { get; private set; }

        /// <summary>
        /// For example, a table looked up by the name Labor gives "Direct Rate Table 'Labor' not
        /// found".
        /// </summary>
        protected override string GetMessage()
            => "Direct Rate Table '" + (this.Name?.Value ?? this.Id.Value.ToString()) + "' not found";
    }
}
