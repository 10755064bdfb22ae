/*
 * Payload for a TaskDurationChanged event; it keeps the new Duration and Offset alongside Previous
 * and PreviousOffset, which hold the values from before the change.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class TaskDurationChangedData : TaskData
    {
        public override EventType Type => EventType.TaskDurationChanged;

        public int Duration { get; set; }

        public int Offset { get; set; }

        public int Previous { get; set; }

        public int PreviousOffset { get; set; }
    }
}
