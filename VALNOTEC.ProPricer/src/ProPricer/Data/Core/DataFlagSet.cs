/*
 * A mutable wrapper around CoreDataFlags. It converts implicitly to and from the enum and int, so
 * it can be stored as a field and written as a plain int. The bool indexer reads with any-match
 * semantics and writes by setting or clearing the whole mask.
 */
using System;
using System.Diagnostics;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Data.Core
{
    [Serializable]
    [DebuggerStepThrough]
    [DebuggerDisplay("{Flags,nq}")]
    public struct DataFlagSet
    {
        public CoreDataFlags Flags;

        public DataFlagSet(CoreDataFlags flags) { this.Flags = flags; }

        public static implicit operator DataFlagSet(CoreDataFlags source) { return new DataFlagSet(source); }
        /// <summary>
        /// The int conversions let serializers write and read the set as one Int32.
        /// </summary>
        public static implicit operator DataFlagSet(int source) { return new DataFlagSet((CoreDataFlags)source); }
        public static implicit operator CoreDataFlags(DataFlagSet source) { return source.Flags; }
        public static implicit operator int(DataFlagSet source) { return (int)source.Flags; }

        public bool ContainsAny(CoreDataFlags flags)
        {
            return (this.Flags & flags) != 0;
        }

        public bool ContainsAll(CoreDataFlags flags)
        {
            return (this.Flags & flags) == flags;
        }

        public void SetAll(CoreDataFlags flags, bool value)
        {
            if (value)
                this.Flags |= flags;
            else
                this.Flags = (CoreDataFlags)((int)this.Flags & ~(int)flags);
        }

        public bool this[CoreDataFlags flags]
        {
            // Any-match: if A and B are separate bits and only A is set, this[A|B] is true while
            // ContainsAll(A|B) is false.
            get { return this.ContainsAny(flags); }
            set { this.SetAll(flags, value); }
        }
    }
}
