/*
 * Pairs a field with its raw value for inserts and result rows. The value may be null, but the
 * field may not.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public sealed class DatabaseFieldValue
    {
        public DatabaseFieldValue(DatabaseFieldInfo field, object value)
        {
            Field = field ?? throw new ArgumentNullException(nameof(field));
            Value = value;
        }

        public DatabaseFieldInfo Field { get; private set; }
        public object Value { get; private set; }

        public override string ToString()
        {
            return Field.Name;
        }
    }
}
