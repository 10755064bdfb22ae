/*
 * Records one event on a proposal feed: its EventType in DataType, an int Version, a text Data
 * payload and a string Timestamp. The acting user is stored as a nullable id plus a name.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ProposalEventInfoData
    {
        public Guid Id { get; set; }
        public Guid ProposalActivityId { get; set; }
        public Guid? UserId { get; set; }
        public string UserName { get; set; }
        public Data.Collaboration.EventType DataType { get; set; }
        public int Version { get; set; }
        public string Data { get; set; }
        public string Timestamp { get; set; }
        public ProposalActivityFeedData ProposalActivity { get; set; }
        public UserData User { get; set; }
    }
}
