/*
 * Holds a template's text and access tags, and exposes the tags by reference through
 * IAccessTagTargetData. Only the text is serialized here, after the base content and only when
 * Master1 is set; with Master alone the text is neither written nor read.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class TextTemplateData : StandardEntityData, IAccessTagTargetData
    {
        #region Init

        internal TextTemplateData()
        {
        }

        #endregion

        internal String Text;
        internal AccessTagDataContainer AccessTags;

        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref this.AccessTags;

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (this.dataFlags[CoreDataFlags.Master1])
                writer.Write(this.Text);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (this.dataFlags[CoreDataFlags.Master1])
                reader.Read(out this.Text);
        }
    }
}
