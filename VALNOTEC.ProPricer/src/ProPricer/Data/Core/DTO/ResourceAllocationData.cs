/*
 * Serializes a resource allocation and its items. Under Master the entity writes its calculation
 * order, position, exclusion flag and comments; under Detail1 it writes the item container. Each
 * Item serializes its assignment info and spread with fixed flags, not the parent's, followed by
 * its task selection, allocation method and two levels. Items therefore keep the same layout
 * whatever flags the parent uses.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    /// <summary>
    /// The core allocation object. 
    /// 
    /// Transferability: Master/Detail.
    /// Detail Objects: Items.
    /// </summary>
    [Serializable]
    public sealed class ResourceAllocationData : StandardEntityData
    {
        /*
         * Item Structure
         */

        [Serializable]
        public class Item : IDataUnit
        {
            /// <summary>
            /// Written with CoreDataFlags.All, so every section of the assignment info is included
            /// in each item.
            /// </summary>
            internal ResourceAssignmentInfoData Info;

            /// <summary>
            /// Only the SpreadInfo and Distribution sections of the spread are serialized for an
            /// item.
            /// </summary>
            internal SpreadData Spread;

            /// <summary>
            /// Stored in the PrpDataSelectionId column; nullable, so an item may have no task
            /// selection.
            /// </summary>
            [DataColumnName("PrpDataSelectionId")]
            internal EntityId? TaskSelectionId;

            internal ResourceAllocationMethod AllocationMethod;
            internal Int16 BaseLevel;
            internal Int16 AllocationLevel;


            /// <summary>
            /// Internal constructor: only code in this assembly creates items, although the class
            /// itself is public.
            /// </summary>
            internal Item() { }


            /*
             * Content Interface.
             */

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                this.Info.WriteContent(writer, CoreDataFlags.All);
                this.Spread.WriteContent(writer, CoreDataFlags.SpreadInfo | CoreDataFlags.Distribution);

                writer.Write(this.TaskSelectionId);

                DataUnitSerializer.Write(writer, this.AllocationMethod);
                writer.Write(this.BaseLevel);
                writer.Write(this.AllocationLevel);
            }
            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                this.Info.ReadContent(reader, CoreDataFlags.All);
                this.Spread.ReadContent(reader, CoreDataFlags.SpreadInfo | CoreDataFlags.Distribution);

                reader.Read(out this.TaskSelectionId);

                DataUnitSerializer.Read(reader, out this.AllocationMethod);
                reader.Read(out this.BaseLevel);
                reader.Read(out this.AllocationLevel);
            }
        }

        /*
        * Columns
        */

        internal ResourceAllocationPosition Position;
        /// <summary>
        /// Serialized under Master, after the position.
        /// </summary>
        internal bool ExcludeAllocations;

        [DataFlags(CoreDataFlags.Detail1)]
        internal DataContainer<Item> Items;

        /// <summary>
        /// Stored in CalcOrder, with AutoNumber and a read-only DataScope. It is written first in
        /// the Master block, ahead of Position, although it is declared after it.
        /// </summary>
        [DataColumnName("CalcOrder")]
        [AutoNumber, DataScope(DataScope.Read)]
        internal Int32 CalculationOrder;

        internal string Comments;

        internal ResourceAllocationData() { }

        /*
         * Content Interface.
         */

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                // The write order differs from the declaration order, and ReadContent reads
                // CalculationOrder first as well.
                writer.Write(CalculationOrder);
                DataUnitSerializer.Write(writer, Position);
                writer.Write(ExcludeAllocations);
                writer.Write(Comments);
            }

            // Items travel only under Detail1, a flag separate from Master.
            if (dataFlags[CoreDataFlags.Detail1])
            {
                writer.Write(Items);
            }
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out CalculationOrder);
                DataUnitSerializer.Read(reader, out Position);
                reader.Read(out ExcludeAllocations);
                reader.Read(out Comments);
            }

            if (dataFlags[CoreDataFlags.Detail1])
            {
                reader.Read(out Items);
            }
        }
    }
}
