/*
 * Abstract base for task event payloads; it holds the Task string and sets IsInternal to false
 * unless a subclass overrides it.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public abstract class TaskData : EventData
    {
        public string Task { get; set; }

        public override bool IsInternal => false;
    }
}
