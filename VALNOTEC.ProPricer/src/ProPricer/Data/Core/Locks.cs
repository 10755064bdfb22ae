using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Data.Core
{
    /// <summary>
    /// Lock kinds. A client keeps two bits per lock handle, so the values must stay within 0 to 3.
    /// An edit lock is a write lock.
    /// </summary>
    [Serializable]
    public enum LockType : Byte
    {
        None  = 0,
        Read  = 1,
        Write = 2,
        Edit  = Write,
    }

    /// <summary>
    /// Names one lockable record on the data server: the model type that owns it, its id and,
    /// for records kept per section or per user, a second id.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{Type} {Id} {SubId}")]
    public struct LockKey : IEquatable<LockKey>, IEquatable<ClientLockEntry>, IDataUnit
    {
        private string type;
        private Guid id;
        private Guid? subId;

        private LockKey(string type, Guid id, Guid? subId)
        {
            this.type = type;
            this.id = id;
            this.subId = subId;
        }

        public static LockKey Create<T>(Guid id)
        {
            return new LockKey(typeof(T).Name, id, null);
        }

        public static LockKey Create<T>(Guid id, Guid? subId)
        {
            return new LockKey(typeof(T).Name, id, subId);
        }

        /// <summary>
        /// A key for something that is not an entity type of its own, named by its component type.
        /// </summary>
        public static LockKey Create(VALNOTEC.ProPricer.Model.General.CoreComponentType type, Guid id)
        {
            return new LockKey(type.ToString(), id, null);
        }

        public string Type => type;

        public Guid Id => id;

        public Guid? SubId => subId;

        public bool Equals(LockKey other)
        {
            return type == other.type && id == other.id && subId == other.subId;
        }

        /// <summary>
        /// A key finds the client lock entry held for it.
        /// </summary>
        bool IEquatable<ClientLockEntry>.Equals(ClientLockEntry other)
        {
            return other != null && Equals(other.Key);
        }

        public override bool Equals(object obj)
        {
            return obj is LockKey && Equals((LockKey)obj);
        }

        public override int GetHashCode()
        {
            return HashHelper.Combine(type == null ? 0 : type.GetHashCode(), id.GetHashCode(), subId.GetHashCode());
        }

        public override string ToString()
        {
            return subId.HasValue ? string.Format("{0}({1}, {2})", type, id, subId) : string.Format("{0}({1})", type, id);
        }

        public static bool operator ==(LockKey x, LockKey y) => x.Equals(y);

        public static bool operator !=(LockKey x, LockKey y) => !x.Equals(y);

        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            writer.Write(type);
            writer.Write(id);
            writer.Write(subId);
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            type = reader.ReadString();
            id = reader.ReadGuid();
            subId = reader.ReadNGuid();
        }
    }

    /// <summary>
    /// One lock asked for: the record and the kind of lock.
    /// </summary>
    [Serializable]
    public struct Lock : IDataUnit
    {
        private LockKey key;
        private LockType type;

        public Lock(LockKey key, LockType type)
        {
            this.key = key;
            this.type = type;
        }

        public LockKey Key => key;

        public LockType Type => type;

        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            DataUnitSerializer.Write(writer, key);
            DataUnitSerializer.Write(writer, type);
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            DataUnitSerializer.Read(reader, out key);
            DataUnitSerializer.Read(reader, out type);
        }
    }

    /// <summary>
    /// The locks to put in one call. A later request for a key already in the request replaces
    /// the kind only when it is stronger.
    /// </summary>
    public struct LockRequest : IEnumerable<Lock>
    {
        private DequeBuffer<Lock> items;

        public int Count => items.Count;

        public void Add(LockKey key, LockType type)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Key == key)
                {
                    if (type > items[i].Type)
                        items[i] = new Lock(key, type);
                    return;
                }
            }
            items.Add(new Lock(key, type));
        }

        public IEnumerator<Lock> GetEnumerator()
        {
            for (int i = 0; i < items.Count; i++)
                yield return items[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Locks put for one purpose and released together when the set is disposed. Sets can be
    /// merged into one, after which the merged set releases nothing.
    /// </summary>
    public abstract class LockSet : IDisposable
    {
        public abstract bool IsDisposed { get; }

        public abstract bool IsEmpty { get; }

        public abstract void Merge(LockSet other);

        public abstract void Merge(IEnumerable<LockSet> lockSets);

        public abstract void Dispose();
    }

    /// <summary>
    /// The client's count of read and write locks held on one key; the strongest lock counted is
    /// the lock held on the server.
    /// </summary>
    internal sealed class ClientLockEntry : IKeyProvider<LockKey>
    {
        private readonly LockKey key;
        private int readCount;
        private int writeCount;

        public ClientLockEntry(LockKey key, LockType type)
        {
            this.key = key;
            AddLock(type);
        }

        public LockKey Key => key;

        public LockType Type => writeCount != 0 ? LockType.Write : readCount != 0 ? LockType.Read : LockType.None;

        public void AddLock(LockType type)
        {
            if (type == LockType.Write)
                writeCount++;
            else if (type == LockType.Read)
                readCount++;
        }

        public void RemoveLock(LockType type)
        {
            if (type == LockType.Write)
                writeCount--;
            else if (type == LockType.Read)
                readCount--;
        }
    }
}
