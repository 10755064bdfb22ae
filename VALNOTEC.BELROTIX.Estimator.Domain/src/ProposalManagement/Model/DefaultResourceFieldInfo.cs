using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// Repesents an aditional field per resource.
    /// <para>Example: If you have an additional field named "Hair color" with posible values "black, yellow, white, brown",
    /// this value object keeps the index of an additional field as well as the index to its value.</para>
    /// </summary>
    public sealed class DefaultResourceFieldInfo : ValueObject<DefaultResourceFieldInfo>
    {
        /// <summary>
        /// Both ids are required; a null for either throws.
        /// </summary>
        public DefaultResourceFieldInfo(EntityId definition, EntityId value)
        {
            Definition = definition ?? throw new ArgumentNullException(nameof(definition));
            Value = value ?? throw new ArgumentNullException(nameof(value));
        }

        /// <summary>
        /// Index to the additional field.
        /// </summary>
        public EntityId Definition { get; private set; }

        /// <summary>
        /// Index to its value.
        /// </summary>
        public EntityId Value { get; private set; }

        /// <summary>
        /// Value object semantics: the same instance comes back when the value is unchanged, and
        /// otherwise a new object is made that keeps the same definition.
        /// </summary>
        public DefaultResourceFieldInfo Update(EntityId value)
        {
            if (Value == value)
                return this;

            return new DefaultResourceFieldInfo(Definition, value);
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<object>()
            {
                Definition,
                Value
            };
        }

        /// <summary>
        /// Flattens both ids to their raw values for storage.
        /// </summary>
        public DefaultResourceFieldInfoSnapshot GetSnapshot()
        {
            return new DefaultResourceFieldInfoSnapshot()
            {
                Definition = Definition.Value,
                Value = Value.Value,
            };
        }
    }
}
