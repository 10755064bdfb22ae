/*
 * Exposes the links that point into one task, meaning those whose successor is the parent task.
 * Reads, adds and clears all go to the link collection shared by the whole proposal.
 */
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class PredecessorCollection : TaskDependencyCollection
    {
        internal PredecessorCollection(Task parent)
            : base(parent) { }

        internal override IEnumerable<TaskLink> GetTaskLinks()
        {
            return TaskLinks.FindPredecessors(Parent);
        }

        public override void Add(Task task, TaskLinkType type, TaskLinkLagType lagType, int lag)
        {
            // The given task becomes the predecessor and the parent becomes the successor, so the
            // new link points into the parent.
            TaskLinks.Add(task, Parent, type, lagType, lag);
        }

        public override void Clear()
        {
            TaskLinks.ClearPredecessors(Parent);
        }
    }
}
