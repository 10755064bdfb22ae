/*
 * Payload shapes pushed to subscribers: an envelope with session, action, source and type that
 * wraps item data, or delete and update bodies keyed by id.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.RealTimeData.Events.Dto
{
    public class DeleteBatchEventDataDto<T> where T : DeleteEventDataDto
    {
        public IEnumerable<T> Items { get; set; }
    }

    public class DeleteEventDataDto
    {
        public Guid Id { get; set; }
    }

    public class EventDto
    {
        public Guid Session { get; set; }

        /// <summary>
        /// Holds the enum name, such as "Add" or "Delete".
        /// </summary>
        public string Action { get; set; }

        public string Source { get; set; }

        public string SourceId { get; set; }

        public string Type { get; set; }

        public object Data { get; set; }
    }

    public class UpdateEventDataDto
    {
        public Guid Id { get; set; }

        public object Item { get; set; }
    }
}
