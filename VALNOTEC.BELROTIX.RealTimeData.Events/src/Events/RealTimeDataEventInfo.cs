/*
 * Describes one change to push: the source name, an optional source id and target id, a payload,
 * and whether it is a standard or batch event.
 */
using System;

namespace VALNOTEC.BELROTIX.RealTimeData.Events
{
    public class RealTimeDataEventInfo
    {
        /// <summary>
        /// Leaves SourceId null and TargetId as Guid.Empty, so update bodies carry an empty id, and
        /// so do delete bodies when Data is null.
        /// </summary>
        public RealTimeDataEventInfo(string source, object data)
            : this(source, data, RealTimeDataEventType.Standard)
        {
        }

        public RealTimeDataEventInfo(string sourceId, string source, object data)
            : this(sourceId, Guid.Empty, source, data, RealTimeDataEventType.Standard)
        {
        }

        public RealTimeDataEventInfo(string source, object data, RealTimeDataEventType type)
            :this(null, Guid.Empty, source, data, type)
        {

        }

	    public RealTimeDataEventInfo(string sourceId, Guid targetId, string source, object data, RealTimeDataEventType type)
	    {
	        SourceId = sourceId;
	        TargetId = targetId;
	        Source = source;
	        Data = data;
	        Type = type;
	    }

        public string SourceId { get; set; }

	    public Guid TargetId { get; set; }

        public string Source { get; set; }

        public object Data { get; set; }

        /// <summary>
        /// Fixed at construction, so batch deletes must be built with Batch, because their action
        /// string matches single deletes.
        /// </summary>
        public RealTimeDataEventType Type { get; private set; }
    }
}
