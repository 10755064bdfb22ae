/*
 * Serializes a default workflow step for transfer. WriteContent and ReadContent each first
 * delegate to the base record, then handle a Master block and a Detail1 block in that same order.
 * The flags in dataFlags decide which blocks are present, so both sides must test the same flags
 * in the same order to stay aligned. Each nested Role carries a single role id with no flag
 * checks.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    /// <summary>
    /// A default workflow step; the role list is sent only with Detail1, apart from the Master
    /// fields.
    /// </summary>
    [Serializable]
    public sealed class DefaultWorkflowStepData : StandardEntityData
    {
        [DataFlags(CoreDataFlags.Detail1)]
        internal DataContainer<Role> Roles;
        internal WorkflowStepType Type;
        /// <summary>
        /// Despite its AutoNumber and DataScope.Read attributes, Position is still written and read
        /// inside the Master block like the other step fields.
        /// </summary>
        [AutoNumber, DataScope(DataScope.Read)]
        internal int Position;
        internal bool AutoLock;
        internal bool RequireSignature;

        internal DefaultWorkflowStepData() {}

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Write(writer, this.Type);
                writer.Write(this.Position);
                writer.Write(this.AutoLock);
                writer.Write(this.RequireSignature);
            }

            // Roles are gated by Detail1 alone, so they can be loaded without the Master fields
            // and the reverse.
            if (dataFlags[CoreDataFlags.Detail1])
            {
                writer.Write(this.Roles);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                // Type goes through DataUnitSerializer on both sides, matching how WriteContent
                // sends it, rather than a direct reader call.
                DataUnitSerializer.Read(reader, out this.Type);
                reader.Read(out this.Position);
                reader.Read(out this.AutoLock);
                reader.Read(out this.RequireSignature);
            }

            if (dataFlags[CoreDataFlags.Detail1])
            {
                reader.Read(out this.Roles);
            }
        }

        /// <summary>
        /// Role tests no flags, so each entry in Roles always adds exactly one id to the stream.
        /// </summary>
        [Serializable]
        public class Role : IDataUnit
        {
            internal EntityId RoleId;

            void IDataUnit.WriteContent(DataUnitWriter writer)
            {
                writer.Write(this.RoleId);
            }

            void IDataUnit.ReadContent(DataUnitReader reader)
            {
                reader.Read(out this.RoleId);
            }
        }
    }
}
