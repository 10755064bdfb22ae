/*
 * Records one event on a task feed: its EventType in DataType, an int Version, a text Data payload
 * and a string Timestamp. The acting user is stored as a nullable id plus a name.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class TaskEventInfoData
    {
        public Guid Id { get; set; }
        public Guid TaskActivityId { get; set; }
        public Guid? UserId { get; set; }
        public string UserName { get; set; }
        public Data.Collaboration.EventType DataType { get; set; }
        public int Version { get; set; }
        public string Data { get; set; }
        public string Timestamp { get; set; }
        public TaskActivityFeedData TaskActivity { get; set; }
        public UserData User { get; set; }
    }
}
