/*
 * Gathers the followers, comments and event records of one proposal's activity feed, linked to
 * that proposal by ProposalId. Parallel classes do the same for PBS, task and system feeds.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ProposalActivityFeedData
    {
        public Guid Id { get; set; }
        public Guid ProposalId { get; set; }
        public ICollection<ProposalFollowerData> Followers { get; set; }
        public ICollection<ProposalCommentData> Comments { get; set; }
        public ICollection<ProposalEventInfoData> Events { get; set; }
        public ProposalData Proposal { get; set; }
    }
}
