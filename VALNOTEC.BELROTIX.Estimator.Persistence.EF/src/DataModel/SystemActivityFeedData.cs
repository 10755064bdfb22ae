/*
 * Gathers the followers, comments and events of a system-level feed. Unlike the proposal, PBS and
 * task feeds, it keeps only a bare Source Guid, with no navigation to an owner.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class SystemActivityFeedData
    {
        public Guid Id { get; set; }
        public Guid Source { get; set; }
        public ICollection<SystemFollowerData> Followers { get; set; }
        public ICollection<SystemCommentData> Comments { get; set; }
        public ICollection<SystemEventInfoData> Events { get; set; }
    }
}
