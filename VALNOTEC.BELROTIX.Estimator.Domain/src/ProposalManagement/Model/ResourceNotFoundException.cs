/*
 * An exception raised when a resource cannot be found by either its id or its name. Each
 * constructor records one of the two and rejects null, so exactly one is set.
 */
using System;

using SharedKernel = VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Exception that indicates that the Resource was not found.
    /// </summary>
    public sealed class ResourceNotFoundException: SharedKernel.Exceptions.EstimatorException
    {
        #region Constructors
        public ResourceNotFoundException(EntityId id): base(null)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }
        public ResourceNotFoundException(StandardName name): base(null)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }
        #endregion

        public EntityId Id { get; private set; }
        public StandardName Name { get; private set; }

        /// <summary>
        /// The name wins when present. For an instance built from an id only, Name is null, so the
        /// message shows the id's value through ToString.
        /// </summary>
        protected override string GetMessage()
        {
            return $"Resource Data '{Name?.Value??Id.Value.ToString()}' not found.";
        }
    }
}
