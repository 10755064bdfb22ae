/*
 * Stores an attached file for one breakdown-structure node: its bytes, FileName, byte Type and
 * nullable Size. It matches PBSContentData except that it also has FileName.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class PBSAttachmentContentData
    {
        public Guid Id { get; set; }
        public Guid PBSDataId { get; set; }
        public byte Type { get; set; }
        public string FileName { get; set; }
        public long? Size { get; set; }
        public byte[] Content { get; set; }
        public ProposalBreakdownStructureData ProposalBreakdownStructureData { get; set; }
    }
}
