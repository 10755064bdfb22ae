/*
 * Gathers the followers, comments and event records of one breakdown-structure node's activity
 * feed, linked to that node by PBSId, in the same shape as the proposal and task feeds.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ProposalBreakdownStructureActivityFeedData
    {
        public Guid Id { get; set; }
        public Guid PBSId { get; set; }
        public ICollection<ProposalBreakdownStructureFollowerData> Followers { get; set; }
        public ICollection<ProposalBreakdownStructureCommentData> Comments { get; set; }
        public ICollection<ProposalBreakdownStructureEventInfoData> Events { get; set; }
        public ProposalBreakdownStructureData PBS { get; set; }
    }
}
