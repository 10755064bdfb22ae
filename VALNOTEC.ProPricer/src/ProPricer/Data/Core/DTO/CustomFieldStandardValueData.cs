/*
 * Holds one selectable standard value of a custom field as a text value plus a description. Both
 * are serialized after the base entity data in a fixed order, and ReadContent repeats that order.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class CustomFieldStandardValueData : CoreEntityData
    {
        #region Init

        internal CustomFieldStandardValueData()
        {
        }

        #endregion

        /// <summary>
        /// The field is named Value, but it maps to a column named Name.
        /// </summary>
        [DataColumnName("Name")]
        internal String Value;
        internal String Description;

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            writer.Write(this.Value);
            writer.Write(this.Description);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            reader.Read(out this.Value);
            reader.Read(out this.Description);
        }
    }
}
