/*
 * Streams resource set tables and their elements. A table adds its name and folder after the base
 * content only under the Master flag. An element adds its resource set id under Master and its
 * detail list under Detail. Each detail is either a resource or a nested resource set, tagged in
 * the stream with a type derived from which reference is filled, and both kinds end with a factor
 * and a learning curve definition.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class ResourceSetTableData : StandardEntityData, IAccessTagTargetData
    {
        internal string OriginalName;
        internal EntityId? FolderId;

        internal AccessTagDataContainer AccessTags;
        /// <summary>
        /// Hands out a reference to the field, not a copy. The tags are not written by the
        /// overrides here.
        /// </summary>
        ref AccessTagDataContainer IAccessTagTargetData.AccessTags => ref AccessTags;

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(OriginalName);
                writer.Write(FolderId);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out OriginalName);
                reader.Read(out FolderId);
            }
        }
    }

    [Serializable]
    public sealed class ResourceSetTableElementData : CoreEntityData
    {
        /// <summary>
        /// The attribute pairs this id with the name ParamFactorId.
        /// </summary>
        [DataColumnName("ParamFactorId")] internal EntityId ResourceSetId;

        [DataFlags(CoreDataFlags.Detail)] internal DataContainer<Detail> Details;

        internal ResourceSetTableElementData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
                writer.Write(ResourceSetId);

            if (dataFlags[CoreDataFlags.Detail])
                writer.Write(Details);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
                reader.Read(out ResourceSetId);

            if (dataFlags[CoreDataFlags.Detail])
                reader.Read(out Details);
        }

        [Serializable]
        public struct Detail : IDataUnit
        {
            internal ResourceIdentityData Resource;
            [DataColumnName("ParamFactorId")] internal EntityId? ResourceSetId;

            internal double Factor;

            internal LearningCurveDefinitionData LearningCurve;

            /// <summary>
            /// The type is derived, not stored. A filled resource id wins, so a detail with both
            /// references counts as Resource and its ResourceSetId is never written. A detail with
            /// neither reference is Undefined.
            /// </summary>
            internal ResourceSetElementType Type => Resource.Id != null ? ResourceSetElementType.Resource :
                ResourceSetId != null ? ResourceSetElementType.ResourceSet :
                ResourceSetElementType.Undefined;

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                var type = Type;
                // The type tag goes first so the reader knows which branch follows.
                DataUnitSerializer.Write(writer, type);

                switch (type)
                {
                    case ResourceSetElementType.Resource:
                        Resource.WriteContent(writer);
                        break;
                    case ResourceSetElementType.ResourceSet:
                        writer.Write(ResourceSetId.Value);
                        break;
                    // An Undefined detail cannot be written, so every detail needs a resource id
                    // or a resource set id first.
                    default: throw new InvalidOperationException();
                }

                writer.Write(Factor);
                LearningCurve.WriteContent(writer);
            }

            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                // Reading trusts the tag and fails the same way on an unknown type. Only the
                // chosen branch is filled.
                DataUnitSerializer.Read(reader, out ResourceSetElementType type);

                switch (type)
                {
                    case ResourceSetElementType.Resource:
                        Resource.ReadContent(reader);
                        break;
                    case ResourceSetElementType.ResourceSet:
                        reader.Read(out ResourceSetId);
                        break;
                    default: throw new InvalidOperationException();
                }

                reader.Read(out Factor);
                LearningCurve.ReadContent(reader);
            }
        }
    }
}
