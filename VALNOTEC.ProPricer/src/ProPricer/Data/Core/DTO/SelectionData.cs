/*
 * Serializes a saved selection as a list of criteria items, gated by the Master1 flag on both
 * write and read. Each item holds a logical operator, left and right bracket bytes, and the field
 * it tests with its category, function, comparator and data type. It also holds an array of
 * comparison values.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public class SelectionData : StandardEntityData
    {
        internal DataContainer<SelectionCriteriaItemData> Criteria;

        internal SelectionData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // This type tests the flag through GetDataFlags rather than the indexer, and
            // ReadContent must use the same check.
            if (GetDataFlags(CoreDataFlags.Master1))
            {
                writer.Write(Criteria);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (GetDataFlags(CoreDataFlags.Master1))
            {
                reader.Read(out Criteria);
            }
        }
    }

    [Serializable]
    public struct SelectionCriteriaItemData : IDataUnit
    {
        internal SelectionCriteriaLogicalOperator LogicalOperator;
        /// <summary>
        /// These are stored as bytes, so each is limited to 0 through 255.
        /// </summary>
        internal byte LeftBrackets;
        internal byte RightBrackets;

        internal string FieldName;
        internal SelectionFieldCategory FieldCategory;
        internal SelectionCriteriaFunctionType Function;
        internal SelectionCriteriaComparatorType ComparatorType;
        internal SelectionFieldDataType DataType;
        internal object[] Value;

        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            DataUnitSerializer.Write(writer, LogicalOperator);
            writer.Write(LeftBrackets);
            writer.Write(RightBrackets);

            writer.Write(FieldName);
            DataUnitSerializer.Write(writer, FieldCategory);
            DataUnitSerializer.Write(writer, Function);
            DataUnitSerializer.Write(writer, ComparatorType);
            DataUnitSerializer.Write(writer, DataType);
            // The object array is streamed element by element. WriteValue here pairs with
            // ReadValue in ReadContent, so the two must stay matched.
            writer.Write(Value, writer.WriteValue);
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            DataUnitSerializer.Read(reader, out LogicalOperator);
            reader.Read(out LeftBrackets);
            reader.Read(out RightBrackets);

            reader.Read(out FieldName);
            DataUnitSerializer.Read(reader, out FieldCategory);
            DataUnitSerializer.Read(reader, out Function);
            DataUnitSerializer.Read(reader, out ComparatorType);
            DataUnitSerializer.Read(reader, out DataType);
            reader.Read(out Value, (out object arg) => arg = reader.ReadValue());
        }
    }
}
