using System.Collections;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// The value combinations a resource information map allows: one value per field, the fields
    /// taken from the map's related field tree in depth-first order.
    /// </summary>
    public sealed class ResourceMappingSet : IReadOnlyCollection<IResourceInfoValue[]>
    {
        private readonly List<IResourceInfoValue[]> items = new List<IResourceInfoValue[]>();

        internal ResourceMappingSet(ResourceInfoMap owner)
        {
            Owner = owner;
            var fields = new List<ResourceInfoMapField>();
            Collect(owner.RelatedFields, fields);
            Fields = fields.AsReadOnly();
        }

        public ResourceInfoMap Owner { get; }

        public IList<ResourceInfoMapField> Fields { get; }

        public int Count => items.Count;

        /// <summary>
        /// Adds one combination; its values are in the order of Fields.
        /// </summary>
        internal void Add(IResourceInfoValue[] mapping)
        {
            items.Add(mapping);
        }

        public IEnumerator<IResourceInfoValue[]> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static void Collect(ResourceInfoMapRelatedFieldCollection fields, List<ResourceInfoMapField> target)
        {
            foreach (var field in fields)
            {
                if (target.Contains(field))
                    continue;
                target.Add(field);
                Collect(field.RelatedFields, target);
            }
        }
    }
}
