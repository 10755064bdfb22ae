/*
 * Describes a task custom field definition with a data type, a sort order, a byte position, a
 * required flag and list values that start empty.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    /// <summary>
    /// One selectable list value with its own Id, name and description.
    /// </summary>
    public sealed class TaskCustomFieldDefinitionListValueSnapshot
    {
        public Guid Id;
        public string Name;
        public string Description;
    }

    public sealed class TaskCustomFieldDefinitionSnapshot
    {
        public Guid Id;
        public Guid Proposal;
        public string Name;
        public TaskCustomFieldDataType DataType;
        public TaskCustomFieldSortOrder SortOrder;
        public byte Position;
        public bool Required;
        public IList<TaskCustomFieldDefinitionListValueSnapshot> Values = new List<TaskCustomFieldDefinitionListValueSnapshot>();
    }
}
