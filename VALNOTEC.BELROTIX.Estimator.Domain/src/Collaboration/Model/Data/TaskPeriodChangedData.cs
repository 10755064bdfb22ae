/*
 * Payload for a TaskPeriodChanged event, holding the new Period, a Previous period that may be
 * null, and the duration from before the change.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class TaskPeriodChangedData : TaskData
    {
        public override EventType Type => EventType.TaskPeriodChanged;

        public PeriodData Period { get; set; }

        public PeriodData? Previous { get; set; }

        public int PreviousDuration { get; set; }
    }
}
