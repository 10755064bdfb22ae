/*
 * Payload for a TaskImported event, holding the PBS and PBSName strings; it has no version
 * override.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public class TaskImportedData : TaskData
    {
        public override EventType Type => EventType.TaskImported;

        public string PBSName { get; set; }

        public string PBS { get; set; }
    }
}
