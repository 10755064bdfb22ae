namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using System;
    using SharedKernel.Exceptions;
    using SharedKernel.ValueObjects;

    /// <summary>
    ///     Exception used when a custom resource field value is not found.
    /// </summary>
    public sealed class CustomResourceFieldValueNotFoundException : EstimatorException
    {
        /// <summary>
        ///     Construct a <see cref="CustomResourceFieldValueNotFoundException" />
        /// </summary>
        /// <param name="id">The id not found</param>
        public CustomResourceFieldValueNotFoundException(EntityId id)
        {
            // Only one of Id or Name is set, depending on which constructor was used.
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        /// <summary>
        ///     Construct a <see cref="CustomResourceFieldValueNotFoundException" />
        /// </summary>
        /// <param name="name">The name not found</param>
        public CustomResourceFieldValueNotFoundException(StandardName name)
        {
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        /// <summary>
        ///     An <see cref="EntityId" />.
        /// </summary>
        public EntityId Id { get; private set; }
        
        /// <summary>
        ///     A <see cref="StandardName" />.
        /// </summary>
        public StandardName Name { get; private set; }

        /// <inheritdoc />
        protected override string GetMessage()
        {
            // Name takes precedence; when the exception was built from an id, Name is null and the
            // id text is shown instead.
            return $"Custom Resource Field '{this.Name?.Value ?? this.Id.Value.ToString()}' not found";
        }
    }
}
