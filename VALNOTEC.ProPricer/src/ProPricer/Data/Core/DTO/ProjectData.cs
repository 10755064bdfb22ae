/*
 * Serializes a project's header fields. Under Master it writes the three text fields, the creator
 * id, the creation date and the folder id after the base content. The Settings text sits in a
 * separate block gated by Master1, so it can travel with or without the other master fields.
 * ReadContent reads both blocks in the same order.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    /// <summary>
    /// Base object capturing all necessary information
    /// about a Project.
    /// 
    /// Transferability: Master Only.
    /// Detail Objects: None.
    /// </summary>
    [Serializable]
    public sealed class ProjectData : StandardEntityData
    {
        #region Columns

        internal string TeamLeader;
        internal string Solicitation;
        internal string IssuingOffice;

        /// <summary>
        /// DataScope limits this column to create and read, yet it is still written and read with
        /// the other Master fields.
        /// </summary>
        [DataScope(DataScope.Create | DataScope.Read)]
        internal EntityId? CreatorId;
        [DataScope(DataScope.Create | DataScope.Read)]
        internal DateTime CreationDate;

        internal EntityId? FolderId;

        /// <summary>
        /// Large text, gated by Master1 rather than Master.
        /// </summary>
        [Clob, DataFlags(CoreDataFlags.Master1)]
        internal string Settings;

        #endregion Columns

        /*
        * Content Interface.
        */

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (dataFlags[CoreDataFlags.Master])
            {
                writer.Write(this.TeamLeader);
                writer.Write(this.Solicitation);
                writer.Write(this.IssuingOffice);

                writer.Write(CreatorId);
                writer.Write(this.CreationDate);

                writer.Write(this.FolderId);
            }

            // Checked independently of Master: with only Master1 set, Settings follows the base
            // content directly.
            if (dataFlags[CoreDataFlags.Master1])
            {
                writer.Write(this.Settings);
            }
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out this.TeamLeader);
                reader.Read(out this.Solicitation);
                reader.Read(out this.IssuingOffice);

                reader.Read(out CreatorId);
                reader.Read(out this.CreationDate);

                reader.Read(out this.FolderId);
            }

            if (dataFlags[CoreDataFlags.Master1])
            {
                reader.Read(out this.Settings);
            }
        }
    }
}
