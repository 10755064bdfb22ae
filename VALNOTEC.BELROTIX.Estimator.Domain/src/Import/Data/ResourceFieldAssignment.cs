/*
 * Links a resource to one of its custom field values and keeps such links in a collection that can
 * be queried by field definition. Each assignment wraps a non-null ResourceFieldValueInfo and
 * exposes that value's Definition directly.
 */
using VALNOTEC.BELROTIX.Estimator.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    /// <summary> Пользовательское поле ресурса </summary>
    public sealed class ResourceFieldAssignment
    {
        // methods
        private ResourceFieldAssignment(ResourceFieldValueInfo value)
        {
            // Rejecting null here keeps the Definition property from ever dereferencing a missing
            // value.
            Value = value ?? throw new System.ArgumentNullException(nameof(value));
        }

        // properties
        /// <summary> Тип значения </summary>
        public string Definition => Value.Definition;

        /// <summary> Значение </summary>
        public ResourceFieldValueInfo Value { get; private set; }


        // factory
        public static class Factory
        {
            // methods
            public static ResourceFieldAssignment Create(ResourceFieldValueInfo value)
            {
                return new ResourceFieldAssignment(value);
            }
        }
    }

    /// <summary> Коллекция пользовательских полей ресурса </summary>
    public sealed class ResourceFieldAssignmentCollection : DataCollection<ResourceFieldAssignment>
    {
        // methods
        public ResourceFieldAssignmentCollection() {}

        /// <summary>
        /// Compares definitions with ordinal, case-sensitive string equality, so "Cost" and "cost"
        /// count as different. An empty collection returns false.
        /// </summary>
        public bool Contains(string definition)
        {
            return GetItems().Any(d => d.Definition == definition);
        }
    }
}
