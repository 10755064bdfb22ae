/*
 * The exception is raised when a resource field value is looked up by id or by name and not found.
 * Its message names whichever key it was built with.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ResourceFieldValueNotFoundException : EstimatorException
    {
        public ResourceFieldValueNotFoundException(EntityId id)
            : base(null)
        {
            // Each constructor sets only its own key and passes null as the message, so the text
            // comes from GetMessage instead.
            Id = id ?? throw new System.ArgumentNullException(nameof(id));
        }

        public ResourceFieldValueNotFoundException(SpecialFieldValueName name)
            : base(null)
        {
            Name = name ?? throw new System.ArgumentNullException(nameof(name));
        }

        public EntityId Id { get; private set; }

        public SpecialFieldValueName Name { get; private set; }

        /// <summary>
        /// A name-built exception shows the name; an id-built one has a null Name and falls back to
        /// the id.
        /// </summary>
        protected override string GetMessage() => $"Resource Field Value Data '{Name?.Value ?? Id.Value.ToString()}' not found.";
    }
}
