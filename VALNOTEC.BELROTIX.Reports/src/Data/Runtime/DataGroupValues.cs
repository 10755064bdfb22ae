/*
 * Holds one DataValue per field of a data group, in the group's field order, and lets them be set
 * or read by position or by field; Aggregate merges another row into this one slot by slot.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime
{
    public class DataGroupValues
    {
        private DataGroup group;
        private DataValue[] values;

        public DataGroupValues(DataGroup group)
        {
            this.group = group;
            // Sized once from the group's field count; each slot stays default(DataValue) until a
            // reader fills it.
            values = new DataValue[group.FieldCount];
        }

        public void AddValue(DataField field, DataValue value)
        {
            var index = group.IndexOfField(field);
            if (index == -1)
            {
                throw new KeyNotFoundException();
            }
            values[index] = value;
        }

        /// <summary>
        /// Pairs slots by index, so other needs at least as many values. Only slots of equal type
        /// merge: Double and Int add and Bool ORs, so Int 3 with Int 4 gives 7, while Int 3 with
        /// Double 4 keeps 3; other types stay as they are.
        /// </summary>
        public void Aggregate(DataGroupValues other)
        {
            for (int i = 0; i < values.Length; i++)
            {
                var current = values[i];
                var otherV = other[i];
                if (current.Type == otherV.Type)
                {
                    if (current.Type == Descriptors.Fields.DataValueType.Double)
                    {
                        values[i] = new DataValue(current.ToDouble() + otherV.ToDouble());
                    }
                    if (current.Type == Descriptors.Fields.DataValueType.Int)
                    {
                        values[i] = new DataValue(current.ToInt() + otherV.ToInt());
                    }
                    if (current.Type == Descriptors.Fields.DataValueType.Bool)
                    {
                        values[i] = new DataValue(current.ToBool() || otherV.ToBool());
                    }
                }
            }
        }

        public DataValue this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }

        public DataValue this[DataField field]
        {
            get {
                var index = IndexOf(field);
                // A field outside the group reads as Undefined, while the setter passes -1 to the
                // array and throws.
                if (index < 0)
                {
                    return DataValue.Undefined;
                }
                return this[index];
            }
            set { this[IndexOf(field)] = value; }
        }

        public int IndexOf(DataField field)
        {
            return group.IndexOfField(field);
        }
    }
}
