/*
 * Gathers custom resource field definitions keyed by name, so each name is held at most once. Add
 * is get-or-create, lookups by id scan the stored values, and GetDefinitions hands out an array
 * copy of them.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents a collection of <see cref="CustomResourceFieldDefinitionInfo"/> objects.
    /// </summary>
    public sealed class CustomResourceFieldDefinitionInfoCollection
    {
        #region Constructor 

        public CustomResourceFieldDefinitionInfoCollection()
        {
            this.items = new Dictionary<String, CustomResourceFieldDefinitionInfo>();
        }

        #endregion



        #region Public Methods

        /// <summary>
        /// When the name is already present, the existing definition is returned and the new id and
        /// sortOrder are dropped. For example, Add(a, "Cost", "1") followed by Add(b, "Cost", "2")
        /// returns the first object, with id a. A null name makes the dictionary throw
        /// ArgumentNullException, and an empty one fails in the constructor.
        /// </summary>
        public CustomResourceFieldDefinitionInfo Add(Guid id, String name, String sortOrder)
        {
            CustomResourceFieldDefinitionInfo field;

            if (this.items.TryGetValue(name, out field))
            {
                return field;
            }

            field = CustomResourceFieldDefinitionInfo.Factory.Create(id, name, sortOrder);
            this.items.Add(name, field);
            return field;
        }

        public CustomResourceFieldDefinitionInfo Find(Guid id)
        {
            // This is a linear scan; it yields null when no id matches, because the default
            // KeyValuePair has a null Value.
            return this.items.FirstOrDefault(v => v.Value.Id == id).Value;
        }

        public CustomResourceFieldDefinitionInfo[] GetDefinitions()
        {
            // Builds a new array, so later Adds do not change an array already returned; element
            // order is whatever the dictionary enumerates.
            return this.items.Select(v => v.Value).ToArray();
        }

        #endregion



        #region Private Fields

        private IDictionary<String, CustomResourceFieldDefinitionInfo> items;

        public Int32 Count
        {
            get
            {
                return this.items.Count;
            }
        }

        #endregion
    }
}
