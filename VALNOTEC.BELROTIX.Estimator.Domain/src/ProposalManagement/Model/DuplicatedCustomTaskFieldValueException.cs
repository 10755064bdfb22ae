/*
 * Duplicate-name exception for custom task field values. It records the field definition and the
 * clashing value name, and supplies the entity type label and the name through its two
 * DuplicatedException overrides.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class DuplicatedCustomTaskFieldValueException : DuplicatedException
    {

        public DuplicatedCustomTaskFieldValueException(TaskCustomFieldDefinition definition,
            SpecialFieldValueName value)
        {
            // Both arguments must be non-null, and GetName reads Value.Value, so a null value
            // would otherwise fail when the name is requested.
            if (definition == null) throw new ArgumentNullException(nameof(definition));
            if (value == null) throw new ArgumentNullException(nameof(value));

            Definition = definition;
            Value = value;
        }

        public TaskCustomFieldDefinition Definition { get; private set; }

        public SpecialFieldValueName Value { get; private set; }

        protected override string GetEntityType()
        {
            return "Custom Task Field Value";
        }

        protected override string GetName()
        {
            return Value.Value;
        }
    }
}
