/*
 * The exception is raised when a travel expense definition is looked up by id or by name and not
 * found. Its message shows the key that was used.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TravelExpenseDefinitionNotFoundException : EstimatorException
    {
        public TravelExpenseDefinitionNotFoundException(EntityId id)
            : base(null)
        {
            // Only one of the two keys is set by each constructor, and the message is left for
            // GetMessage to build.
            Id = id ?? throw new System.ArgumentNullException(nameof(id));
        }

        public TravelExpenseDefinitionNotFoundException(StandardName name)
            : base(null)
        {
            Name = name ?? throw new System.ArgumentNullException(nameof(name));
        }

        public EntityId Id { get; private set; }

        public StandardName Name { get; private set; }

        /// <summary>
        /// The name takes priority in the message; when the exception was built from an id, Name is
        /// null and the id text is used instead.
        /// </summary>
        protected override string GetMessage() => $"Travel Expense Definition Data '{Name?.Value ?? Id.Value.ToString()}' not found.";
    }
}
