using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;

namespace VALNOTEC.BELROTIX.Reports.Data.Schema
{
    /// <summary>
    /// Schema-only list of one data group: it holds no rows, and describes the group's fields and
    /// nested collections for binding tools such as the report designer.
    /// </summary>
    public class DataGroupSchema : ITypedList, IList
    {
        public DataGroupSchema(DataSourceStructure structure, DataGroupDescriptor group)
        {
            Structure = structure;
            Group = group;
        }

        public DataSourceStructure Structure { get; }

        public DataGroupDescriptor Group { get; }

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            var group = Group;
            // Nested lists are described by the last accessor in the chain.
            if (listAccessors != null && listAccessors.Length > 0)
            {
                var groupAccessor = listAccessors[listAccessors.Length - 1] as DataGroupSchemaPropertyDescriptor;
                if (groupAccessor == null)
                {
                    return new PropertyDescriptorCollection(new PropertyDescriptor[] { });
                }
                group = groupAccessor.Group;
            }

            var properties = new List<PropertyDescriptor>();
            properties.AddRange(group.Fields.Select(f => new DataFieldPropertyDescriptor(f)));
            properties.AddRange(Structure.GetCollections(group.Name).Select(c => new DataGroupSchemaPropertyDescriptor(Structure, c)));
            return new PropertyDescriptorCollection(properties.ToArray());
        }

        public string GetListName(PropertyDescriptor[] listAccessors) => Group.Name;

        #region IList Members

        public object this[int index] { get => throw new ArgumentOutOfRangeException(nameof(index)); set => throw new NotSupportedException(); }

        public bool IsFixedSize => true;

        public bool IsReadOnly => true;

        public int Count => 0;

        public bool IsSynchronized => false;

        public object SyncRoot => this;

        public int Add(object value) => throw new NotSupportedException();

        public void Clear() { }

        public bool Contains(object value) => false;

        public int IndexOf(object value) => -1;

        public void Insert(int index, object value) => throw new NotSupportedException();

        public void Remove(object value) { }

        public void RemoveAt(int index) => throw new NotSupportedException();

        public void CopyTo(Array array, int index) { }

        public IEnumerator GetEnumerator() => Enumerable.Empty<object>().GetEnumerator();

        #endregion
    }

    /// <summary>
    /// Schema of a whole data source, built from its structure DTO (the form a report model's
    /// structure travels in to the designer).
    /// </summary>
    public class DataSourceSchema : DataGroupSchema
    {
        public DataSourceSchema(DataSourceStructureDTO dto) : this(new DataStructureConverter().FromDTO(dto))
        {
        }

        private DataSourceSchema(DataSourceStructure structure) : base(structure, structure.TopGroup)
        {
        }
    }

    public class DataGroupSchemaPropertyDescriptor : PropertyDescriptor
    {
        private readonly DataSourceStructure structure;

        public DataGroupSchemaPropertyDescriptor(DataSourceStructure structure, DataGroupDescriptor group) : base(group.Name, null)
        {
            this.structure = structure;
            Group = group;
        }

        public DataGroupDescriptor Group { get; }

        public override bool IsReadOnly => true;

        public override string DisplayName => Group.DisplayName;

        public override Type ComponentType => typeof(DataGroupSchema);

        public override Type PropertyType => typeof(DataGroupSchema);

        public override bool CanResetValue(object component) => false;

        public override object GetValue(object component) => new DataGroupSchema(structure, Group);

        public override void ResetValue(object component) { }

        public override void SetValue(object component, object value) { }

        public override bool ShouldSerializeValue(object component) => true;
    }
}
