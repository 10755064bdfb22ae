/*
 * An exception raised when a travel rate table is missing. It is built from either an id or a
 * name, and each constructor rejects a null key. The other key is left null.
 */
using System;

using SharedKernel = VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Exception that indicates that the Travel Rate Table not found.
    /// </summary>
    public sealed class TravelRateTableNotFoundException: SharedKernel.Exceptions.EstimatorException
    {
        #region Constructors
        public TravelRateTableNotFoundException(EntityId id): base(null)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }
        public TravelRateTableNotFoundException(StandardName name): base(null)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }
        #endregion

        public EntityId Id { get; private set; }
        public StandardName Name { get; private set; }

        /// <summary>
        /// The message uses the name if one was given and otherwise the id's value as text. Unlike
        /// the resource exception, it ends without a full stop.
        /// </summary>
        protected override string GetMessage()
        {
            return $"Travel Rate Table '{Name?.Value??Id.Value.ToString()}' not found";
        }
    }
}
