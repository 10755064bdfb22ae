/*
 * Builds the runtime field list of a report data group from its descriptor and answers lookups on
 * it by name, display name, index or field. Hierarchical groups also get key and parent-key
 * positions. When the descriptor's field list lacks those fields, they are appended, so both
 * indices always point into the list. Equality and hashing use only Name, which lets a group serve
 * as a dictionary key for per-group caches.
 */
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
    public class DataGroup: IEquatable<DataGroup>
    {
        private readonly List<DataField> fields;
        /// <summary>
        /// Fields are copied first, so the key indices computed next see the descriptor's own
        /// fields before any appended ones.
        /// </summary>
        public DataGroup(DataGroupDescriptor source)
        {
            Name = source.Name;
            fields = new List<DataField>();
            foreach (var dataField in source.Fields)
            {
                var field = new DataField(dataField);
                fields.Add(field);
            }
            if (source.IsHierarchical)
            {
                KeyFieldIndex = EnsureKeyIndex(source.HierarchicalInfo.Key);
                ParentKeyFieldIndex = EnsureKeyIndex(source.HierarchicalInfo.ParentKey);
            }
            else
            {
                // -1 marks a flat group; GetKeyField and GetParentKeyField then throw from the
                // list indexer.
                KeyFieldIndex = -1;
                ParentKeyFieldIndex = -1;
            }
        }

        /// <summary>
        /// Returns the position of the field with the given name, appending a new field built from
        /// the descriptor when none matches, so the second lookup always finds it.
        /// </summary>
        private int EnsureKeyIndex(DataFieldDescriptor source)
        {
            if (IndexOfField(source.Name) == -1)
            {
                fields.Add(new DataField(source));
            }

            return IndexOfField(source.Name);
        }

        public string Name { get; }

        public int KeyFieldIndex { get; }

        public DataField GetKeyField() => GetFieldAt(KeyFieldIndex);


        public int ParentKeyFieldIndex { get; }

        public DataField GetParentKeyField() => GetFieldAt(ParentKeyFieldIndex);

        public bool IsHierarchical => ParentKeyFieldIndex > -1 && KeyFieldIndex > -1;

        public int IndexOfField(DataField field)
        {
            return fields.IndexOf(field);
        }

        /// <summary>
        /// A name with no match yields a null field, and since the list holds no nulls, IndexOf
        /// returns -1.
        /// </summary>
        public int IndexOfField(string name)
        {
            var field = GetField(name);
            return fields.IndexOf(field);
        }

        public DataField GetField(string name)
        {
           return fields.FirstOrDefault(f => StringUtils.IsMatch(f.Name, name));
        }

        public DataField GetFieldByDisplayName(string displaName)
        {
            return fields.FirstOrDefault(f => StringUtils.IsMatch(f.DisplayName, displaName));
        }

        public IEnumerable<DataField> GetCalculatableFields()
        {
            return fields.Where(f => f.IsCalculatable);
        }

        public DataField GetFieldAt(int index)
        {
            return fields[index];
        }

        public int FieldCount => fields.Count;

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DataGroup);
        }

        public bool Equals(DataGroup other)
        {
            return other != null &&
                   other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
