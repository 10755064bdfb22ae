/*
 * One filter on a field, joined with And and compared with Equals unless the caller passes other
 * options. The value is set after construction and may stay null, and ToString shows the field
 * name.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public sealed class DatabaseQueryCondition
    {
        public DatabaseQueryCondition(DatabaseFieldInfo field, DatabaseConditionType type = DatabaseConditionType.And, DatabaseConditionComparison comparison = DatabaseConditionComparison.Equals)
        {
            Field = field ?? throw new ArgumentNullException(nameof(field));
            Type = type;
            Comparison = comparison;
        }

        public DatabaseFieldInfo Field { get; private set; }
        public object Value { get; set; }
        public DatabaseConditionType Type { get; private set; }
        public DatabaseConditionComparison Comparison { get; private set; }

        public override string ToString()
        {
            return Field.Name;
        }
    }
}
