using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Data.Core
{
    /// <summary>
    /// A set of data units sent to or read from the data server as one list. The items are kept in
    /// a deque buffer, which the data unit reader fills and the writer sends as it is.
    /// </summary>
    [Serializable]
    public struct DataContainer<T> : IEnumerable<T>, IEquatable<DataContainer<T>>, IDataUnit
    {
        public DequeBuffer<T> Items;

        public DataContainer(int capacity)
        {
            Items = new DequeBuffer<T>(capacity);
        }

        public DataContainer(IEnumerable<T> items)
        {
            Items = new DequeBuffer<T>(items);
        }

        public DataContainer(DequeBuffer<T> items)
        {
            Items = items;
        }

        public int Count => Items.Count;

        public T this[int index] { get => Items[index]; set => Items[index] = value; }

        public T GetAt(int index)
        {
            return Items[index];
        }

        public void Add(T item)
        {
            Items.Add(item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            Items.AddRange(items);
        }

        public bool Contains(T item)
        {
            return Items.Contains(item);
        }

        // A container of records is also searched by record id; a container of ids by the id.
        public bool Contains(EntityId id)
        {
            foreach (T item in Items)
            {
                var record = item as IIdProvider<EntityId>;
                if (record != null ? record.Id == id : item.Equals(id))
                    return true;
            }
            return false;
        }

        public T[] ToArray()
        {
            return Items.ToArray();
        }

        public DequeBuffer<T>.Enumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        public bool Equals(DataContainer<T> other)
        {
            return Items.Equals(other.Items);
        }

        public override bool Equals(object obj)
        {
            return obj is DataContainer<T> && Equals((DataContainer<T>)obj);
        }

        public override int GetHashCode()
        {
            return Count == 0 ? 0 : HashHelper.Combine(Count, Items[0].GetHashCode());
        }

        public static implicit operator DataContainer<T>(Null value) { return default(DataContainer<T>); }

        // A container sent as a server command result holds data units; each item is written as
        // a unit, as DataUnitSerializer writes a list of units.
        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            writer.Write(Items, item => writer.WriteUnit((IDataUnit)item));
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            reader.Read(out Items, (out T item) => ItemReader.Read(reader, out item));
        }

        private static class ItemReader
        {
            internal delegate void Reader(DataUnitReader reader, out T item);

            // DataUnitSerializer.Read<T>(reader, out T) for the item type.
            internal static readonly Reader Read = (Reader)Delegate.CreateDelegate(typeof(Reader),
                typeof(DataUnitSerializer).GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .Single(m => m.Name == "Read" && m.IsGenericMethodDefinition && m.GetParameters().Length == 2 &&
                        m.GetParameters()[1].ParameterType.GetElementType().IsGenericParameter)
                    .MakeGenericMethod(typeof(T)));
        }
    }
}
