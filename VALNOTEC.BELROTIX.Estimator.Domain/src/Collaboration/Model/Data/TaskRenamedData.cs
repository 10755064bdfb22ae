/*
 * Payload for a TaskRenamed event; Previous holds the value from before the rename.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class TaskRenamedData : TaskData
    {
        public override EventType Type => EventType.TaskRenamed;

        public string Previous { get; set; }
    }
}
