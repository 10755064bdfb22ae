/*
 * Link row joining a user, by FollowerId, to a breakdown-structure activity feed that the user
 * follows.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ProposalBreakdownStructureFollowerData
    {
        public Guid PBSActivityId { get; set; }
        public Guid FollowerId { get; set; }
        public ProposalBreakdownStructureActivityFeedData PBSActivity { get; set; }
        public UserData User { get; set; }
    }
}
