/*
 * Stores one standard value for a resource field as an untyped object, followed by its
 * description, after the base entity content.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class ResourceFieldStandardValueData : CoreEntityData
    {
        [DataColumnName("Name")]
        internal object Value;
        internal string Description;

        internal ResourceFieldStandardValueData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // WriteValue handles the untyped object; the read side gets it back as a return value
            // from ReadValue, not through an out parameter.
            writer.WriteValue(this.Value);
            writer.Write(this.Description);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            this.Value = reader.ReadValue();
            reader.Read(out this.Description);
        }
    }
}
