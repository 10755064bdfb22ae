/*
 * Stores one content blob for a breakdown-structure node, marked with a byte Type and a Size that
 * may be null.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class PBSContentData
    {
        public Guid Id { get; set; }
        public Guid PBSDataId { get; set; }
        public byte Type { get; set; }
        public long? Size { get; set; }
        public byte[] Content { get; set; }
        public ProposalBreakdownStructureData ProposalBreakdownStructureData { get; set; }
    }
}
