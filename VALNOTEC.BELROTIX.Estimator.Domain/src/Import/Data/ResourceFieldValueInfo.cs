/*
 * Stores an imported custom field value for resources, pairing a definition name with a text
 * value, along with a collection that creates and holds these values. A value starts unprocessed,
 * and MarkAsProcessed sets the flag once. Unlike the other import records there is no conflict
 * flag. The collection builds items through the Factory and exposes them for lookup by Id and for
 * enumeration.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class ResourceFieldValueInfo : BaseInfo
    {
        private ResourceFieldValueInfo(Guid id, string definition, string value)
            : base(id)
        {
            // Both definition and value must be non-empty, and empty strings throw
            // ArgumentNullException just as null does.
            if (string.IsNullOrEmpty(definition))
            {
                throw new ArgumentNullException(nameof(definition));
            }

            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException(nameof(value));
            }


            Definition = definition;
            Value = value;
            IsProcessed = false;
        }


        // properties
        public string Definition { get; private set; }
        public string Value { get; private set; }
        public bool IsProcessed { get; private set; }


        // methods
        public void MarkAsProcessed()
        {
            // Nothing resets the flag, so a processed value stays processed.
            IsProcessed = true;
        }


        // factory
        public static class Factory
        {
            // methods
            public static ResourceFieldValueInfo Create(Guid id, string definition, string value)
            {
                return new ResourceFieldValueInfo(id, definition, value);
            }
        }
    }



    public sealed class ResourceFieldValueInfoCollection
    {
        private IList<ResourceFieldValueInfo> items;


        public ResourceFieldValueInfoCollection()
        {
            items = new List<ResourceFieldValueInfo>();
        }


        public void Add(Guid id, string definition, string value)
        {
            var item = ResourceFieldValueInfo.Factory.Create(id, definition, value);
            // Duplicate ids or definitions are accepted. If validation fails, the list is
            // unchanged.
            items.Add(item);
        }

        public ResourceFieldValueInfo Find(Guid id)
        {
            // Returns the earliest added value with that Id, or null.
            return items.FirstOrDefault(v => v.Id == id);
        }

        public IEnumerable<ResourceFieldValueInfo> GetValues()
        {
            // Hands out the backing list itself, so enumerating it reflects later Add calls.
            return items;
        }

        public int Count
        {
            get
            {
                return items.Count;
            }
        }
    }
}
