/*
 * Records one event on a breakdown-structure feed: its EventType in DataType, an int Version and a
 * text Data payload. The acting user is stored as a nullable id plus a name, and the time as a
 * string.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ProposalBreakdownStructureEventInfoData
    {
        public Guid Id { get; set; }
        public Guid PBSActivityId { get; set; }
        public Guid? UserId { get; set; }
        public string UserName { get; set; }
        public Data.Collaboration.EventType DataType { get; set; }
        public int Version { get; set; }
        public string Data { get; set; }
        public string Timestamp { get; set; }
        public ProposalBreakdownStructureActivityFeedData PBSActivity { get; set; }
        public UserData User { get; set; }
    }
}
