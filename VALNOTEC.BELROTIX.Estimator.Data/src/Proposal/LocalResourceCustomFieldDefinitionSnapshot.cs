/*
 * Describes a resource custom field local to one proposal, with its sort order, position and a
 * list of named values that starts empty.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class LocalResourceCustomFieldSnapshot
    {
        public Guid Id;
        public Guid Proposal;
        public string Name;
        public LocalResourceCustomFieldSortOrder SortOrder;
        /// <summary>
        /// Stored as a byte, so positions range from 0 to 255.
        /// </summary>
        public byte Position;
        public IList<LocalResourceCustomFieldValueSnapshot> Values = new List<LocalResourceCustomFieldValueSnapshot>();
    }

    /// <summary>
    /// One value of the field, with its own Id, name and description.
    /// </summary>
    public sealed class LocalResourceCustomFieldValueSnapshot
    {
        public Guid Id;
        public string Name;
        public string Description;
    }
}
