namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using System;
    using SharedKernel.Exceptions;
    using SharedKernel.ValueObjects;

    /// <summary>
    ///     Exception used when a custom resource field value is duplicated.
    /// </summary>
    public sealed class DuplicatedCustomResourceFieldValueException : DuplicatedException
    {
        /// <summary>
        ///     An <see cref="LocalResourceCustomField" />.
        /// </summary>
        public LocalResourceCustomField Definition { get; private set; }

        /// <summary>
        ///     A <see cref="SpecialFieldValueName" />.
        /// </summary>
        public SpecialFieldValueName Value { get; private set; }

        /// <summary>
        ///     Construct a <see cref="DuplicatedCustomResourceFieldValueException" />
        /// </summary>
        /// <param name="definition">The <see cref="LocalResourceCustomField" />.</param>
        /// <param name="value">A <see cref="SpecialFieldValueName" />.</param>
        public DuplicatedCustomResourceFieldValueException(
            LocalResourceCustomField definition,
            SpecialFieldValueName value)
        {
            // Both arguments are checked up front, so GetName can read Value.Value without a null
            // check.
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            this.Definition = definition;
            this.Value = value;
        }

        /// <inheritdoc />
        protected override string GetEntityType()
        {
            // Together with GetName, this supplies the entity label and name that
            // DuplicatedException uses to build its message.
            return "Custom Resource Field Value";
        }

        /// <inheritdoc />
        protected override string GetName()
        {
            // Reports only the duplicated value name; the owning field definition is kept on
            // Definition for callers.
            return this.Value.Value;
        }
    }
}
