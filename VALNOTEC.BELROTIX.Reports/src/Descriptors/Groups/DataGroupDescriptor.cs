/*
 * Describes a named group of data fields, with an optional hierarchy setting. Fields are kept in
 * insertion order. AddFieldsFrom appends another group's field descriptors, so both groups share
 * the same descriptor objects. Equality and hashing use only the group name, with ordinal,
 * case-sensitive comparison.
 */
namespace VALNOTEC.BELROTIX.Reports.Descriptors.Groups
{
    using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
    using System;
    using System.Collections.Generic;

    public class DataGroupDescriptor : IEquatable<DataGroupDescriptor>
    {
        public DataGroupDescriptor(string name, string displayName)
        {
            this.Name = name;
            this.DisplayName = displayName;
            this.fields = new List<DataFieldDescriptor>();

            // Groups start flat; IsHierarchical becomes true only after SetHierarchicalInfo
            // receives a non-null value.
            this.HierarchicalInfo = null;
        }
        
        public string Name { get; }
        public string DisplayName { get; }
        public HierarchicalInfo HierarchicalInfo { get; private set; }

        public bool IsHierarchical => this.HierarchicalInfo != null;
        
        public void SetHierarchicalInfo(HierarchicalInfo info)
        {
            // A null argument is ignored, so once a group is hierarchical it cannot be made flat
            // again through this method.
            if (info == null)
            {
                return;
            }

            this.HierarchicalInfo = info;
        }

        public void AddField(DataFieldDescriptor field)
        {
            this.fields.Add(field);
        }

        /// <summary>
        /// Nothing is done for a null source. No duplicate check is made: if a field already exists
        /// in this group, it ends up listed twice.
        /// </summary>
        public void AddFieldsFrom(DataGroupDescriptor source)
        {
            if (source == null)
            {
                return;
            }

            this.fields.AddRange(source.Fields);
        }

        private List<DataFieldDescriptor> fields;
        /// <summary>
        /// Returns the backing list itself behind a read-only interface, so later AddField calls
        /// show through to anyone who holds it.
        /// </summary>
        public IReadOnlyCollection<DataFieldDescriptor> Fields
        {
            get
            {
                return this.fields;
            }
        }


        public bool Equals(DataGroupDescriptor other)
        {
            // Ordinal, case-sensitive comparison of names; DisplayName and the fields are ignored.
            return other != null && other.Name.Equals(this.Name);
        }

        public override string ToString()
        {
            return this.Name;
        }

        #region Equals & GetHashCode
        public override bool Equals(object obj)
        {
            return Equals(obj as DataGroupDescriptor);
        }

        public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }
        #endregion
    }

    /// <summary>
    /// Pairs the two field descriptors, named Key and ParentKey, that a hierarchical group is built
    /// on.
    /// </summary>
    public class HierarchicalInfo
    {
        public HierarchicalInfo(DataFieldDescriptor key, DataFieldDescriptor parentKey)
        {
            this.Key = key;
            this.ParentKey = parentKey;
        }

        public DataFieldDescriptor Key { get; }
        public DataFieldDescriptor ParentKey { get; }
    }
}
