/*
 * Describes a resource field definition with a data type string, a position and two value lists,
 * both of which start empty.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ResourceFieldSnapshot : DataBaseSnapshot
    {
        public String Name;
        public String DataType;
        public Int32 Position;
        public IList<ResourceFieldValueSnapshot> Values = new List<ResourceFieldValueSnapshot>();
        public IList<ResourceFieldValueSnapshot> ConflictedValues = new List<ResourceFieldValueSnapshot>();
    }
    
    /// <summary>
    /// One value of a resource field, identified by the inherited Id.
    /// </summary>
    public sealed class ResourceFieldValueSnapshot : DataBaseSnapshot
    {
        public String Name;
        public String Description;
    }
}
