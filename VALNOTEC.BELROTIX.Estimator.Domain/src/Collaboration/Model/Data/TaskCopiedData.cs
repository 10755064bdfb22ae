/*
 * Payload for a TaskCopied event, holding the PBS and PBSName strings plus a FromTask string; it
 * keeps TaskData's non-internal default.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public class TaskCopiedData : TaskData
    {
        public override EventType Type => EventType.TaskCopied;

        public string PBSName { get; set; }

        public string PBS { get; set; }

        public string FromTask { get; set; }
    }
}
