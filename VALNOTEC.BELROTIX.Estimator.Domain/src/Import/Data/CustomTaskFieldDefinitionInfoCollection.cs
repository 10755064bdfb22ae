/*
 * Keeps custom task field definitions unique by name in a dictionary. Adding an existing name
 * returns the stored definition instead of replacing it, Find searches by id across all values,
 * and Count reports how many distinct names are held.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents a collection of <see cref="CustomTaskFieldDefinitionInfo"/> objects.
    /// </summary>
    public sealed class CustomTaskFieldDefinitionInfoCollection
    {
        #region Constructor 

        public CustomTaskFieldDefinitionInfoCollection()
        {
            this.items = new Dictionary<String, CustomTaskFieldDefinitionInfo>();
        }

        #endregion



        #region Public Methods

        /// <summary>
        /// This is a get-or-create by name: a second Add with the same name returns the first
        /// object and ignores the new id, dataType, sortOrder and required values. A null name
        /// throws ArgumentNullException from TryGetValue before the constructor is reached.
        /// </summary>
        public CustomTaskFieldDefinitionInfo Add(Guid id, String name, String dataType, String sortOrder, Boolean required)
        {
            CustomTaskFieldDefinitionInfo field;
            if (this.items.TryGetValue(name, out field))
            {
                return field;
            }

            field = CustomTaskFieldDefinitionInfo.Factory.Create(id, name, dataType, sortOrder, required);
            this.items.Add(name, field);
            return field;
        }

        public CustomTaskFieldDefinitionInfo Find(Guid id)
        {
            // Walks every entry, so cost grows with Count; it returns null when no definition has
            // the id.
            return this.items.FirstOrDefault(v => v.Value.Id == id).Value;
        }

        public CustomTaskFieldDefinitionInfo[] GetDefinitions()
        {
            // Returns a fresh array each call, so callers may modify it without affecting the
            // stored definitions.
            return this.items.Select(v => v.Value).ToArray();
        }

        #endregion



        #region Private Fields 

        private IDictionary<String, CustomTaskFieldDefinitionInfo> items;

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
