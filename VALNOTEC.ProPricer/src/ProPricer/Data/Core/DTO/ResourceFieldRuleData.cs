/*
 * Holds two small stream units for resource fields: a text filter that pairs a field id with a
 * string, and a rule that pairs a field id with a rule type.
 */
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    internal struct ResourceFieldFilterText : IDataUnit
    {
        public EntityId FieldId;

        /// <summary>
        /// This string is stored under the column named RegEx.
        /// </summary>
        [DataColumnName("RegEx")]
        public string Value;

        public void WriteContent(DataUnitWriter writer)
        {
            writer.Write(this.FieldId);
            writer.Write(this.Value);
        }

        public void ReadContent(DataUnitReader reader)
        {
            reader.Read(out this.FieldId);
            reader.Read(out this.Value);
        }
    }
    
    public struct ResourceFieldRuleData : IDataUnit
    {
        internal EntityId FieldId;
        internal ResourceFieldRuleType Value;

        /// <summary>
        /// Lets callers build a rule in one step; both values are written in the order set here.
        /// </summary>
        internal ResourceFieldRuleData(EntityId fieldId, ResourceFieldRuleType value)
        {
            this.FieldId = fieldId;
            this.Value = value;
        }

        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            writer.Write(this.FieldId);
            DataUnitSerializer.Write(writer, this.Value);
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            reader.Read(out this.FieldId);
            DataUnitSerializer.Read(reader, out this.Value);
        }
    }
}
