using System;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Data.Core
{
    /// <summary>
    /// A table of loosely typed rows: the column types are fixed when the container is made, and
    /// every row added must give one field per column, in column order.
    /// </summary>
    [Serializable]
    internal sealed class GenericDataContainer : IDataUnit
    {
        private Type[] columns;
        internal DequeBuffer<object[]> data;

        public GenericDataContainer()
        {
        }

        public GenericDataContainer(Type[] columns)
        {
            this.columns = columns;
            this.data = new DequeBuffer<object[]>(0);
        }

        public int ColumnCount => columns == null ? 0 : columns.Length;

        /// <summary>
        /// Setting a smaller count drops the rows past it.
        /// </summary>
        public int ItemCount
        {
            get => data.Count;
            set => data.RemoveRangeFromBack(data.Count - value);
        }

        public object this[int itemIndex, int columnIndex] => data[itemIndex][columnIndex];

        /// <summary>
        /// A field without a value is stored as null.
        /// </summary>
        public void AddItem(IDataField[] fields)
        {
            if (fields.Length != ColumnCount)
                throw new ArgumentException(null, nameof(fields));

            var item = new object[fields.Length];
            for (int i = 0; i < fields.Length; i++)
                item[i] = fields[i].HasValue ? fields[i].GetType().GetProperty("Value").GetValue(fields[i]) : null;
            data.Add(item);
        }

        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            writer.Write(ColumnCount);
            for (int i = 0; i < ColumnCount; i++)
                writer.Write(columns[i]);
            writer.Write(data.Count);
            foreach (var item in data)
                for (int i = 0; i < item.Length; i++)
                    writer.WriteValue(item[i]);
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            int columnCount = reader.ReadInt32();
            columns = new Type[columnCount];
            for (int i = 0; i < columnCount; i++)
                columns[i] = reader.ReadType();
            int count = reader.ReadInt32();
            data = new DequeBuffer<object[]>(count);
            for (int k = 0; k < count; k++)
            {
                var item = new object[columnCount];
                for (int i = 0; i < columnCount; i++)
                    item[i] = reader.ReadValue();
                data.Add(item);
            }
        }
    }
}
