/*
 * Carries one currency record (symbol, decimal count, type and enabled flag), serialized after the
 * base entity fields. A descriptor maps the entity name and description to the Code and Name
 * columns.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO {
    [Serializable]
    [DataDescriptorType(typeof(Descriptor))]
    public sealed class CurrencyData : StandardEntityData {
        internal string Symbol;
        internal byte Decimals;
        /// <summary>
        /// Maps to the CurrencyType column and is scoped only to create and read.
        /// </summary>
        [DataColumnName("CurrencyType")]
        [DataScope(DataScope.Create | DataScope.Read)]
        internal CurrencyType Type;
        internal bool Enabled;

        protected override void WriteContent(DataUnitWriter writer) {
            base.WriteContent(writer);
            writer.Write(Symbol);
            writer.Write(Decimals);
            writer.Write(Enabled);
            // The write order Symbol, Decimals, Enabled, Type differs from the field order, and
            // ReadContent must repeat it exactly.
            DataUnitSerializer.Write(writer, Type);
        }

        protected override void ReadContent(DataUnitReader reader) {
            base.ReadContent(reader);
            reader.Read(out Symbol);
            reader.Read(out Decimals);
            reader.Read(out Enabled);
            DataUnitSerializer.Read(reader, out Type);
        }

        internal sealed class Descriptor : StandardEntityData.Descriptor {
            public Descriptor() {
                NameColumn = "Code";
                DescriptionColumn = "Name";
            }
        }
    }
}
