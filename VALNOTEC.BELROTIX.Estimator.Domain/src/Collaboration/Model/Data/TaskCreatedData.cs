/*
 * Payload for a TaskCreated event with PBS and PBSName strings; GetCurrentVersion overrides the
 * EventData hook to return the static CurrentVersion, which is 2, so every instance reports the
 * same version.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public class TaskCreatedData : TaskData
    {
        public static readonly int CurrentVersion = 2;

        public override EventType Type => EventType.TaskCreated;

        public string PBSName { get; set; }

        public string PBS { get; set; }

        public override int GetCurrentVersion() => CurrentVersion;
    }
}
