namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using System;
    using SharedKernel.Exceptions;

    /// <summary>
    ///     Exception used when a custom resource field value is used.
    /// </summary>
    public sealed class CustomResourceFieldValueIsUsedException : EstimatorException
    {
        /// <summary>
        ///     An <see cref="LocalResourceCustomFieldValue" />.
        /// </summary>
        public LocalResourceCustomFieldValue Value { get; private set; }

        /// <summary>
        ///     Construct a <see cref="CustomResourceFieldValueIsUsedException" />
        /// </summary>
        /// <param name="value">The value.</param>
        public CustomResourceFieldValueIsUsedException(LocalResourceCustomFieldValue value)
        {
            // Checked here so that GetMessage can read Value.Name.Value, which a value never has
            // null.
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            this.Value = value;
        }

        /// <inheritdoc />
        protected override string GetMessage()
        {
            // Shows the value's current name, read when the message is built rather than when the
            // exception is thrown.
            return $"{this.Value.Name.Value} is used";
        }
    }
}
