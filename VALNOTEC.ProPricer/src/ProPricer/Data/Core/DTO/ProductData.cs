/*
 * Holds a product's folder, main assembly, original name and access tags, and exposes the tag
 * container by reference through IAccessTagTargetData. Folder and original name are serialized
 * under Master and the main assembly under Master1. AccessTags is not written or read by these
 * methods.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class ProductData : StandardEntityData, IAccessTagTargetData
    {
        #region Init

        internal ProductData()
        {
        }

        #endregion

        #region props

        internal EntityId? FolderId;
        internal EntityId? MainAssemblyId;
        internal string OriginalName;
        internal AccessTagDataContainer AccessTags;

        /// <summary>
        /// Returns a ref to the field itself, so assigning through the interface replaces this
        /// object's container directly.
        /// </summary>
        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref this.AccessTags;

        #endregion

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                writer.Write(this.FolderId);
                writer.Write(this.OriginalName);
            }

            // MainAssemblyId has its own flag, so it can travel without the folder and name block,
            // and the reverse.
            if (this.dataFlags[CoreDataFlags.Master1])
                writer.Write(this.MainAssemblyId);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out this.FolderId);
                reader.Read(out this.OriginalName);
            }

            if (this.dataFlags[CoreDataFlags.Master1])
                reader.Read(out this.MainAssemblyId);
        }
    }
}
