/*
 * Describes a material cost source: its validity dates, vendor, escalation settings, custom field
 * values and a list of quantity-based cost details. Type is written right after the base data. The
 * remaining sections are each gated by one of this object's flags: Master for the scalar block,
 * CustomFields for the custom values and Detail for the cost details. No section markers are
 * written here, so ReadContent must test the same flags in the same order to stay aligned with the
 * writer.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class MaterialCostSourceData : NamedEntityData
    {
        #region Init

        internal MaterialCostSourceData()
        {
        }

        #endregion

        #region props

        [DataColumnName("Category")]
        [DataFlags(CoreDataFlags.Master | CoreDataFlags.Detail | CoreDataFlags.CustomFields)]
        internal MaterialCostSourceType Type;
        internal string Revision;
        [DataColumnName("StartDate")]
        internal DateTime FromDate;
        [DataColumnName("EndDate")]
        internal DateTime? ToDate;
        internal EntityId? VendorId;
        internal Int32 LeadTime;
        internal Double? MinBuyQty;
        internal string Comments;
        internal DateTime? EscalationBaseDate;
        internal EntityId? EscalationRateId;
        /// <summary>
        /// A new instance starts with this set to true; a read under the Master flag overwrites it.
        /// </summary>
        internal Boolean EnableDeEscalation = true;
        internal EntityId? CurrencyId;

        internal DataContainer<DataRecord<CustomFieldData>> CustomFields;
        [DataFlags(CoreDataFlags.Detail)]
        internal DataContainer<CostDetail> CostDetails;

        #endregion

        #region Reader/Writer

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);
            // Type is written outside every flag check, so readers get the category even when no
            // flagged section is present.
            DataUnitSerializer.Write(writer, this.Type);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                // The Master block has eleven values in a fixed order; adding one means adding it
                // at the same position in ReadContent.
                writer.Write(this.Revision);
                writer.Write(this.FromDate);
                writer.Write(this.ToDate);
                writer.Write(this.VendorId);
                writer.Write(this.LeadTime);
                writer.Write(this.MinBuyQty);
                writer.Write(this.Comments);
                writer.Write(this.EscalationBaseDate);
                writer.Write(this.EscalationRateId);
                writer.Write(this.EnableDeEscalation);
                writer.Write(this.CurrencyId);
            }

            // Custom fields come between the Master block and the cost details, and ReadContent
            // must keep that order.
            if (this.dataFlags[CoreDataFlags.CustomFields])
                writer.Write(this.CustomFields);

            if (this.dataFlags[CoreDataFlags.Detail])
                writer.Write(this.CostDetails);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);
            // Type is read before any flag test, mirroring WriteContent.
            DataUnitSerializer.Read(reader, out this.Type);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out this.Revision);
                reader.Read(out this.FromDate);
                reader.Read(out this.ToDate);
                reader.Read(out this.VendorId);
                reader.Read(out this.LeadTime);
                reader.Read(out this.MinBuyQty);
                reader.Read(out this.Comments);
                reader.Read(out this.EscalationBaseDate);
                reader.Read(out this.EscalationRateId);
                reader.Read(out this.EnableDeEscalation);
                reader.Read(out this.CurrencyId);
            }

            if (this.dataFlags[CoreDataFlags.CustomFields])
                reader.Read(out this.CustomFields);

            if (this.dataFlags[CoreDataFlags.Detail])
                reader.Read(out this.CostDetails);
        }

        #endregion

        #region CostDetail

        /// <summary>
        /// An element of CostDetails. Its four fields are serialized in declaration order without
        /// flags, so every field is present whenever the Detail section is.
        /// </summary>
        [Serializable]
        public struct CostDetail : IDataUnit
        {
            internal Double FromQty;
            internal Double? ToQty;
            internal Double UnitCost;
            internal String Comments;

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                writer.Write(this.FromQty);
                writer.Write(this.ToQty);
                writer.Write(this.UnitCost);
                writer.Write(this.Comments);
            }

            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                reader.Read(out this.FromQty);
                reader.Read(out this.ToQty);
                reader.Read(out this.UnitCost);
                reader.Read(out this.Comments);
            }
        }

        #endregion
    }
}
