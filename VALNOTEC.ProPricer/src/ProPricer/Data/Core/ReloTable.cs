using System;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data.Core
{
    /// <summary>
    /// Where the library entities of one component type referenced by a proposal moved: the old
    /// ids in ascending order, each with the new id at the same position.
    /// </summary>
    [Serializable]
    internal struct ReloTable : IDataUnit
    {
        internal CoreComponentType Type;
        internal DequeBuffer<EntityId> OldIds;
        internal DequeBuffer<EntityId> NewIds;

        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            DataUnitSerializer.Write(writer, Type);
            writer.Write(OldIds, writer.Write);
            writer.Write(NewIds, writer.Write);
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            DataUnitSerializer.Read(reader, out Type);
            reader.Read(out OldIds, reader.Read);
            reader.Read(out NewIds, reader.Read);
        }
    }
}
