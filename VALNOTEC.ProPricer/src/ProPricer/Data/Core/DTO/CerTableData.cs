/*
 * Defines the stream layout of a CER table and its elements. Each override first lets the base
 * write or read its own fields, then adds this type's fields in groups keyed to flags the base
 * holds. A group is present in the stream only when its flag is set, and the reader tests the same
 * flag, so both sides stay aligned. Elements nest two lists, base filter items and derivative
 * elements, and each item serializes itself through IDataUnit.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class CerTableData : StandardEntityData, IAccessTagTargetData
    {
        internal EntityId? FolderId;
        internal string OriginalName;

        internal AccessTagDataContainer AccessTags;
        /// <summary>
        /// Returns a reference to the field itself, so the access tag interface reads or replaces
        /// the container in place rather than working on a copy. The container is not part of the
        /// stream written below.
        /// </summary>
        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref AccessTags;

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // Folder and name go out only for the Master group. ReadContent must check the same
            // flag in the same order, or every later value is read from the wrong place.
            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(FolderId);
                writer.Write(OriginalName);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out FolderId);
                reader.Read(out OriginalName);
            }
        }
    }

    [Serializable]
    public sealed class CerTableElementData : CoreEntityData
    {
        internal EntityId ResourceGroupId;
        [DataColumnName("BaseValue")] internal string BaseLevel;
        internal EntityId? FactorId;

        [DataFlags(CoreDataFlags.Detail2)] internal DataContainer<BaseFilterItem> BaseFilterItems;
        [DataFlags(CoreDataFlags.Detail1)] internal DataContainer<DerivativeElement> DerivativeElements;

        internal CerTableElementData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(ResourceGroupId);
                writer.Write(BaseLevel);
                writer.Write(FactorId);
            }

            // Groups are emitted as Master, then Detail2, then Detail1, which is not numeric
            // order. The reader repeats this order exactly, and each container's DataFlags
            // attribute names the flag that gates it here.
            if (dataFlags[CoreDataFlags.Detail2])
            {
                writer.Write(BaseFilterItems);
            }

            if (dataFlags[CoreDataFlags.Detail1])
            {
                writer.Write(DerivativeElements);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out ResourceGroupId);
                reader.Read(out BaseLevel);
                reader.Read(out FactorId);
            }

            if (dataFlags[CoreDataFlags.Detail2])
            {
                reader.Read(out BaseFilterItems);
            }

            if (dataFlags[CoreDataFlags.Detail1])
            {
                reader.Read(out DerivativeElements);
            }
        }

        [Serializable]
        public class BaseFilterItem : IDataUnit
        {
            internal ResourceGroupBaseFilterAction Action;
            internal ResourceGroupBaseFilterItemType Type;

            internal EntityId? ResourceId;
            internal ResourceType? ResourceType;
            internal EntityId? ResourceClassId;

            internal ResourceFieldDataContainer ResourceFields;
            [DataFlags(CoreDataFlags.ResourceFields)]
            internal DataContainer<ResourceFieldFilterText> TextResourceFields;

            internal BaseFilterItem() { }

            /// <summary>
            /// Writes the action and type, then at most one identity chosen by the type: a resource
            /// id, a resource type or a class id. For a resource item ResourceId must hold a value,
            /// because reading .Value on an empty nullable throws. If the type is none of the
            /// three, no identity is written, and the reader, testing the same type, skips it too.
            /// </summary>
            protected virtual void WriteContent(DataUnitWriter writer)
            {
                DataUnitSerializer.Write(writer, Action);
                DataUnitSerializer.Write(writer, Type);

                if (Type.IsResource())
                    writer.Write(ResourceId.Value);
                else if (Type.IsType())
                    DataUnitSerializer.Write(writer, ResourceType.Value);
                else if (Type.IsClass())
                    writer.Write(ResourceClassId);

                writer.Write(ResourceFields);
                writer.Write(TextResourceFields);
            }

            protected virtual void ReadContent(DataUnitReader reader)
            {
                DataUnitSerializer.Read(reader, out Action);
                DataUnitSerializer.Read(reader, out Type);

                // The branch is picked from the type just read, so it matches the writer's choice.
                // Fields belonging to the other branches are left untouched.
                if (Type.IsResource())
                    ResourceId = (EntityId)reader.ReadGuid();
                else if (Type.IsType())
                {
                    DataUnitSerializer.Read(reader, out ResourceType resourceType);
                    ResourceType = resourceType;
                }
                else if (Type.IsClass())
                    reader.Read(out ResourceClassId);

                // Both field containers follow every item whatever its type, in the same order as
                // in WriteContent.
                reader.Read(out ResourceFields);
                reader.Read(out TextResourceFields);
            }

            /// <summary>
            /// The explicit interface members forward to the protected virtual pair, so a derived
            /// item can extend the layout by overriding them.
            /// </summary>
            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                WriteContent(writer);
            }

            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                ReadContent(reader);
            }
        }

        [Serializable]
        public sealed class DerivativeElement : IDataUnit
        {
            internal ResourceIdentityData Resource;
            [DataColumnName("Multiple")] internal double DefaultFactor;
            internal EntityId? FactorId;

            [DataFlags(CoreDataFlags.ResourceFields)] internal DataContainer<ResourceFieldRuleData> Rules;

            internal DerivativeElement() { }

            /// <summary>
            /// The resource identity writes itself first, then the rules, the default factor and
            /// the optional factor id. This stream order differs from the field declaration order,
            /// and ReadContent follows the stream order.
            /// </summary>
            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                Resource.WriteContent(writer);

                writer.Write(Rules);
                writer.Write(DefaultFactor);
                writer.Write(FactorId);
            }

            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                Resource.ReadContent(reader);

                reader.Read(out Rules);
                reader.Read(out DefaultFactor);
                reader.Read(out FactorId);
            }
        }
    }
}
