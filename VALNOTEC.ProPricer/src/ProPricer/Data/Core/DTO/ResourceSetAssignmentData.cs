/*
 * Serializes a resource set assignment, which may be nested under a parent set. After the base
 * content it always writes the parent set id, then the Master fields, then the spread for root
 * sets only, then the resource container under Detail. The parent id is read before anything else
 * because IsRoot, computed from it, decides whether a spread follows in the stream.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    using SelectionDataContainer = DataContainer<ResourceSetAssignmentResourceData>;

    /// <summary>
    /// Note, in order to function properly, this data structure requires a
    /// direct setup of the linked <see cref="ResourceSetAssignmentCriteria"/>
    /// object.
    /// </summary>
    [Serializable]
    public sealed class ResourceSetAssignmentData : CoreEntityData
    {
        internal String Name;
        internal EntityId ResourceSetId;
        internal SpreadData Spread;
        internal EntityId? ParentResourceSetId;
        /// <summary>
        /// Nullable factor, serialized with the Master fields.
        /// </summary>
        internal Double? Factor;

        /// <summary>
        /// Elements are ResourceSetAssignmentResourceData entries, written only under Detail.
        /// </summary>
        [DataFlags(CoreDataFlags.Detail)]
        internal SelectionDataContainer Resources;

        internal ResourceSetAssignmentData() { }

        /// <summary>
        /// True when there is no parent set id. For example, a null ParentResourceSetId gives true
        /// and the spread is serialized, while a parent id gives false and the spread is skipped.
        /// </summary>
        internal Boolean IsRoot
        {
            get { return !this.ParentResourceSetId.HasValue; }
        }


        /*
        * Content Interface.
        */

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // Non-mutable header portion.
            writer.Write(this.ParentResourceSetId);

            // Unlike the parent id above, these fields depend on the Master flag.
            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(this.Name);
                writer.Write(this.ResourceSetId);
                writer.Write(this.Factor);
            }

            // Only root sets carry a spread; for a child set, Spread is neither written nor read
            // and keeps its prior value.
            if (this.IsRoot)
            {
                this.Spread.WriteContent(writer, dataFlags);
            }

            if (dataFlags[CoreDataFlags.Detail])
            {
                writer.Write(this.Resources);
            }
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            // Non-mutable header portion.
            reader.Read(out this.ParentResourceSetId);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out this.Name);
                reader.Read(out this.ResourceSetId);
                reader.Read(out this.Factor);
            }

            // Depends on the ParentResourceSetId read above, so that read must stay ahead of this
            // test.
            if (this.IsRoot)
            {
                this.Spread.ReadContent(reader, dataFlags);
            }

            if (dataFlags[CoreDataFlags.Detail])
            {
                reader.Read(out this.Resources);
            }
        }
    }
}
