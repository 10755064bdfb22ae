/*
 * Payload for a TaskLocked event; it carries nothing beyond the inherited Task string.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class TaskLockedData : TaskData
    {
        public override EventType Type => EventType.TaskLocked;
    }
}
