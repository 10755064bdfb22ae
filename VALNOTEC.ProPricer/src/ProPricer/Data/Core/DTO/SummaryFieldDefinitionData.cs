/*
 * Defines a summary field with its title table, base field and values. It also defines
 * SummaryFieldData, whose serialized form carries a title reference, a standard value reference or
 * a loose object. The definition writes its title table id under Master, its base field id under
 * Master3 and its value list under Master2, all after the base content. Each SummaryFieldData is
 * written as an inferred type tag followed by the payload for that tag, so reading restores the
 * same form.
 */
using System;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class SummaryFieldDefinitionData : SummaryFieldDefinitionCoreData
    {
        #region Init

        internal SummaryFieldDefinitionData()
        {
        }

        #endregion

        internal EntityId? TitleTableId;
        [DataFlags(CoreDataFlags.Master3)]
        internal EntityId? BaseFieldId;

        [DataFlags(CoreDataFlags.Master2), DataScope(DataScope.Update)]
        internal DataContainer<DataRecord2<SummaryFieldData>> Values;

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // The three sections are independent: a flag set with only Master3 transfers
            // BaseFieldId but not TitleTableId.
            if (this.dataFlags[CoreDataFlags.Master])
                writer.Write(this.TitleTableId);

            if (this.dataFlags[CoreDataFlags.Master3])
                writer.Write(this.BaseFieldId);

            if (this.dataFlags[CoreDataFlags.Master2])
                writer.Write(this.Values);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (this.dataFlags[CoreDataFlags.Master])
                reader.Read(out this.TitleTableId);

            if (this.dataFlags[CoreDataFlags.Master3])
                reader.Read(out this.BaseFieldId);

            if (this.dataFlags[CoreDataFlags.Master2])
                reader.Read(out this.Values);
        }
    }

    [Serializable]
    public struct SummaryFieldData : IDataUnit
    {
        /// <summary>
        /// This maps to the column named TitleTableElementId. Type checks it first, so it wins over
        /// ValueId and Value when more than one is set.
        /// </summary>
        [DataColumnName("TitleTableElementId")]
        internal EntityId? TitleId;
        internal EntityId? ValueId;

        private Object value;
        internal Object Value
        {
            get => this.value;
            set
            {
                // Empty text becomes null, which Type then reports as Empty rather than Text.
                if (value is String && ((String) value) == String.Empty)
                    value = null;

                this.value = value;
            }
        }

        internal SummaryFieldData(SummaryFieldValue value)
        {
            // All fields are cleared first, because each branch assigns only one of them.
            this = new SummaryFieldData();

            switch(value.Type)
            {
                case SummaryFieldValueType.Title:
                    this.TitleId = value.Title.Id;
                    break;

                case SummaryFieldValueType.StandardValue:
                    this.ValueId = value.StandardValue.Id;
                    break;

                case SummaryFieldValueType.Date:
                    this.Value = (DateTime)value.Date;
                    break;

                default:
                    this.Value = value.Value;
                    break;
            }
        }

        /// <summary>
        /// The checks run in order: TitleId, then ValueId, then the boxed type of value; null or
        /// any other boxed type yields Empty. Example: with TitleId and ValueId both null and value
        /// holding 3.5 as a Double, the result is Number.
        /// </summary>
        internal SummaryFieldValueType Type
        {
            get
            {
                if (this.TitleId != null)
                    return (SummaryFieldValueType.Title);

                if (this.ValueId != null)
                    return (SummaryFieldValueType.StandardValue);

                if (this.value is String)
                    return (SummaryFieldValueType.Text);

                if (this.value is Double)
                    return (SummaryFieldValueType.Number);

                if (this.value is DateTime)
                    return (SummaryFieldValueType.Date);

                return (SummaryFieldValueType.Empty);
            }
        }

        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            // Only the payload for the inferred tag is written; a TitleId set alongside a ValueId
            // writes just the title.
            var type = this.Type;
            DataUnitSerializer.Write(writer, type);

            switch (type)
            {
                case SummaryFieldValueType.Title:
                    // The cast is safe because Type returned Title only when TitleId is not null.
                    writer.Write((EntityId)this.TitleId);
                    break;

                case SummaryFieldValueType.StandardValue:
                    writer.Write((EntityId)this.ValueId);
                    break;

                default:
                    writer.WriteValue(this.Value);
                    break;
            }
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            SummaryFieldValueType type;
            // The tag decides which single payload follows, matching the branch taken in
            // WriteContent.
            DataUnitSerializer.Read(reader, out type);

            switch (type)
            {
                case SummaryFieldValueType.Title:
                    reader.Read(out this.TitleId);
                    break;

                case SummaryFieldValueType.StandardValue:
                    reader.Read(out this.ValueId);
                    break;

                default:
                    // This uses the Value setter, so empty text read back becomes null.
                    this.Value = reader.ReadValue();
                    break;
            }
        }
    }
}
