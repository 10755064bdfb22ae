using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    /// <summary>
    /// A Detail Object for Project. Defines
    /// the <see cref="ProjectItem"/> object. 
    /// <see cref="Project"/> must refer teh same 
    /// <see cref="ProposalData"/> object.
    /// 
    /// Transferability: Master | Detail.
    /// Detail Objects: None.
    /// </summary>
    [Serializable]
    public sealed class ProjectItemData : CoreEntityData
    {
        /*
         * Columns
         */

        [DataScope(DataScope.Create | DataScope.Read)]
        internal EntityId ProposalId;
        /// <summary>
        /// Unlike the other DTOs here, ProposalId and OfferorTitle are written whatever the flags
        /// are. Both sides always carry them.
        /// </summary>
        internal string OfferorTitle;

        /*
        * Content Interface.
        */

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // ProposalId is written first, so the read order must start with ProposalId too.
            writer.Write(this.ProposalId);
            writer.Write(this.OfferorTitle);
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            reader.Read(out this.ProposalId);
            reader.Read(out this.OfferorTitle);
        }
    }
}
