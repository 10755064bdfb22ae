/*
 * Holds two material cost DTOs. The rule set carries a naming type and access tags. The single
 * rule carries priority, source, vendor and quantity-match criteria. Each writes its own fields
 * after the base content, and only when the Master data flag is set, so the reader must see the
 * same flag as the writer.
 */
using System;
using VALNOTEC.Core.IO;
using VALNOTEC.ProPricer.Model;

namespace VALNOTEC.ProPricer.Data.Core.DTO {
    [Serializable]
    public sealed class MaterialCostRuleSetData : StandardEntityData, IAccessTagTargetData {
        internal MaterialCostRuleNameType RuleNameType;
        internal AccessTagDataContainer AccessTags;

        internal MaterialCostRuleSetData() { }

        /// <summary>
        /// Returns a reference to the field, so callers updating access tags through the interface
        /// change this object's field rather than a copy.
        /// </summary>
        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref AccessTags;

        protected override void WriteContent(DataUnitWriter writer) {
            base.WriteContent(writer);
            // Without the Master flag only the base content is written, and ReadContent skips the
            // same field.
            if (dataFlags[CoreDataFlags.Master]) {
                DataUnitSerializer.Write(writer, RuleNameType);
            }
        }

        protected override void ReadContent(DataUnitReader reader) {
            base.ReadContent(reader);
            if (dataFlags[CoreDataFlags.Master]) {
                DataUnitSerializer.Read(reader, out RuleNameType);
            }
        }
    }
    
    public sealed class MaterialCostRuleData : CoreEntityData {
        /// <summary>
        /// Numbered automatically and scoped to read only.
        /// </summary>
        [AutoNumber, DataScope(DataScope.Read)]
        internal int Priority;
        internal string Name;
        internal MaterialCostSourceType SourceType;
        internal MaterialCostSourcePriority SourcePriority;
        internal MaterialCostSourceStatus SourceStatus;
        internal VendorStatus VendorStatus;
        internal LocationType VendorLocation;
        /// <summary>
        /// The stored column names QtyMatch and QtyFactor differ from the field names.
        /// </summary>
        [DataColumnName("QtyMatch")]
        internal MaterialCostSourceQuantityMatch QuantityMatch;
        [DataColumnName("QtyFactor")]
        internal double? QuantityRangeFactor;
        internal int? MaxMonthsSince;

        internal MaterialCostRuleData() { }

        protected override void WriteContent(DataUnitWriter writer) {
            base.WriteContent(writer);
            // Fields go out in a fixed order that ReadContent repeats one for one, so a new field
            // must be added at the same position in both.
            if (GetDataFlags(CoreDataFlags.Master)) {
                writer.Write(Priority);
                writer.Write(Name);
                DataUnitSerializer.Write(writer, SourceType);
                DataUnitSerializer.Write(writer, SourcePriority);
                DataUnitSerializer.Write(writer, SourceStatus);
                DataUnitSerializer.Write(writer, VendorStatus);
                DataUnitSerializer.Write(writer, VendorLocation);
                DataUnitSerializer.Write(writer, QuantityMatch);
                writer.Write(QuantityRangeFactor);
                writer.Write(MaxMonthsSince);
            }
        }

        protected override void ReadContent(DataUnitReader reader) {
            base.ReadContent(reader);
            if (GetDataFlags(CoreDataFlags.Master)) {
                reader.Read(out Priority);
                reader.Read(out Name);
                DataUnitSerializer.Read(reader, out SourceType);
                DataUnitSerializer.Read(reader, out SourcePriority);
                DataUnitSerializer.Read(reader, out SourceStatus);
                DataUnitSerializer.Read(reader, out VendorStatus);
                DataUnitSerializer.Read(reader, out VendorLocation);
                DataUnitSerializer.Read(reader, out QuantityMatch);
                reader.Read(out QuantityRangeFactor);
                reader.Read(out MaxMonthsSince);
            }
        }
    }
}
