/*
 * Immutable pairing of a field definition id with a chosen value id, both required; unlike
 * ResourceFieldInfo it carries no conflict flag, does not implement IBaseInfo and has no snapshot
 * form.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class LocalResourceFieldInfo : ValueObject<LocalResourceFieldInfo>
    {
        #region Constructors

        private LocalResourceFieldInfo(EntityId definition, EntityId value)
        {
            // Both ids are mandatory, so this type has no empty instance; the private setters are
            // not called after construction.
            Definition = definition ?? throw new ArgumentNullException(nameof(definition));
            Value = value ?? throw new ArgumentNullException(nameof(value));
        }

        #endregion

        #region Properties

        public EntityId Definition { get; private set; }

        public EntityId Value { get; private set; }

        #endregion

        #region Comparison

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[] { Definition, Value };
        }

        #endregion

        #region Factory Methods

        public static LocalResourceFieldInfo Create(EntityId definition, EntityId value)
        {
            return new LocalResourceFieldInfo(definition, value);
        }

        #endregion
    }
}
