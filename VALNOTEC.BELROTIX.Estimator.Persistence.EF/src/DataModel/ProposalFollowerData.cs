/*
 * Link row joining a user, by FollowerId, to a proposal activity feed that the user follows.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ProposalFollowerData
    {
        public Guid ProposalActivityId { get; set; }
        public Guid FollowerId { get; set; }
        public ProposalActivityFeedData ProposalActivity { get; set; }
        public UserData User { get; set; }
    }
}
