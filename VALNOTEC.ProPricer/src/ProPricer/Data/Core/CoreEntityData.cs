/*
 * CoreDataObject keeps a set of CoreDataFlags, and CoreEntityData builds binary serialization on
 * top of it. Write sends the flags, then CopySourceId, then the access tags (only when that flag
 * is set and the object implements IAccessTagTargetData), and last the subclass hook WriteContent.
 * Read follows the same order. Subclasses must append their fields in WriteContent and ReadContent
 * and keep the two in step.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core
{
    [Serializable]
    public abstract class CoreDataObject
    {
        /// <summary>
        /// DataColumn(false) keeps this field out of column mapping, because
        /// DataDescriptor.IsDataColumn honours the attribute's value.
        /// </summary>
        [DataColumn(false)]
        internal DataFlagSet dataFlags;

        internal CoreDataFlags DataFlags
        {
            get { return this.dataFlags; }
            set { this.dataFlags = value; }
        }

        internal CoreDataObject() { }

        internal bool GetDataFlags(CoreDataFlags flags)
        {
            // True only when every bit in flags is set, and an empty mask returns true.
            return (this.DataFlags & flags) == flags;
        }

        internal void SetDataFlags(CoreDataFlags flags, bool value)
        {
            // Sets or clears all the bits in flags together and leaves the other bits unchanged.
            if (value)
                this.DataFlags |= flags;
            else
                this.DataFlags &= ~flags;
        }
    }
    [Serializable]
    public abstract class CoreEntityData : CoreDataObject, IDataUnit
    {
        [DataColumn(false)]
        internal EntityId? CopySourceId;

        // Initialization

        internal CoreEntityData() { }

        // IDataUnit

        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            this.Write(writer);
        }

        protected virtual void Write(DataUnitWriter writer)
        {
            ((CoreBinaryWriter)writer).Write((int)this.dataFlags); // required for WriteContent
            writer.Write(this.CopySourceId);

            // The indexer uses ContainsAny, so this is true if any AccessTags bit is set.
            if (this.dataFlags[CoreDataFlags.AccessTags])
            {
                var source = this as IAccessTagTargetData;
                if (source != null)
                    writer.Write(source.AccessTags);
            }

            // The subclass content comes last, and Read calls ReadContent at the matching point.
            this.WriteContent(writer);
        }

        protected virtual void WriteContent(DataUnitWriter writer)
        {
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            this.Read(reader);
        }

        protected virtual void Read(DataUnitReader reader)
        {
            // The flags have to be restored before the conditional reads below and in subclasses,
            // which test them.
            DataUnitSerializer.Read(reader, out this.dataFlags); // required for ReadContent
            reader.Read(out this.CopySourceId);

            if (this.dataFlags[CoreDataFlags.AccessTags])
            {
                var target = this as IAccessTagTargetData;
                if (target != null)
                    reader.Read(out target.AccessTags);
            }

            this.ReadContent(reader);
        }

        protected virtual void ReadContent(DataUnitReader reader)
        {
        }
    }
}
