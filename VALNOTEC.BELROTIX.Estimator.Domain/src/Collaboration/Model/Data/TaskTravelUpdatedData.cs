/*
 * Payload for a TaskTravelUpdated event; it carries only the inherited Task string.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class TaskTravelUpdatedData : TaskData
    {
        public override EventType Type => EventType.TaskTravelUpdated;        
    }
}
