/*
 * Adds the Name and Description fields on top of CoreEntityData serialization. NamedEntityData
 * appends Name and StandardEntityData appends Description, each after its base content and each
 * only when the Master flag is set. Reading follows the same order. Each class's Descriptor maps
 * its field to a column name kept in a settable field and passes every other member to the base
 * descriptor.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using VALNOTEC.Core;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core
{
    [Serializable]
    public abstract class NamedEntityData : CoreEntityData
    {
        internal Text Name;

        // Initialization

        internal NamedEntityData() { }

        // Serialization

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // Converting Text to string reads Text.Value, so Name must have a value whenever
            // Master is set, or writing throws.
            if (this.dataFlags[CoreDataFlags.Master])
                ((CoreBinaryWriter)writer).Write((string)this.Name);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            // Gated by the same flag as the write, so the flags read earlier in
            // CoreEntityData.Read decide whether the name is present in the stream.
            if (this.dataFlags[CoreDataFlags.Master])
                DataUnitSerializer.Read(reader, out this.Name);
        }

        // Helper types

        internal class Descriptor : DataDescriptor
        {
            /// <summary>
            /// Resolved once and compared by reference in GetColumnNameCore to pick out the Name
            /// field.
            /// </summary>
            public static readonly MemberInfo NameMember = Linq.Member((NamedEntityData data) => data.Name);
            /// <summary>
            /// A public instance field, so a descriptor can use a column name other than "Name".
            /// </summary>
            public string NameColumn = "Name";

            protected override string GetColumnNameCore(MemberInfo member)
            {
                return member == NameMember ? NameColumn : base.GetColumnNameCore(member);
            }
        }
    }

    [Serializable]
    public abstract class StandardEntityData : NamedEntityData
    {
        internal NText Description;

        // Initialization

        internal StandardEntityData() { }

        // Serialization

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // An NText without a value is written as "", because the string conversion uses
            // ToString.
            if (this.dataFlags[CoreDataFlags.Master])
                ((CoreBinaryWriter)writer).Write((string)this.Description);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            // Read only when the Master flag is set, matching WriteContent.
            if (this.dataFlags[CoreDataFlags.Master])
                DataUnitSerializer.Read(reader, out this.Description);
        }

        // Helper types

        internal new class Descriptor : NamedEntityData.Descriptor
        {
            private static readonly MemberInfo DescriptionMember = Linq.Member((StandardEntityData data) => data.Description);
            public string DescriptionColumn = "Description";

            protected override string GetColumnNameCore(MemberInfo member)
            {
                // Description is checked first, then Name in the base descriptor, and then the
                // default naming rules.
                return member == DescriptionMember ? DescriptionColumn : base.GetColumnNameCore(member);
            }
        }
    }
}
