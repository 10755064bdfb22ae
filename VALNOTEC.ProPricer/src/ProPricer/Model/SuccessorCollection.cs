/*
 * Exposes the links that leave one task, meaning those whose predecessor is the parent task.
 * Reads, adds and clears all go to the link collection shared by the whole proposal.
 */
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class SuccessorCollection : TaskDependencyCollection
    {
        internal SuccessorCollection(Task parent)
            : base(parent) { }

        internal override IEnumerable<TaskLink> GetTaskLinks()
        {
            return TaskLinks.FindSuccessors(Parent);
        }

        public override void Add(Task task, TaskLinkType type, TaskLinkLagType lagType, int lag)
        {
            // The parent becomes the predecessor and the given task becomes the successor, so the
            // new link leaves the parent.
            TaskLinks.Add(Parent, task, type, lagType, lag);
        }

        public override void Clear()
        {
            TaskLinks.ClearSuccessors(Parent);
        }
    }
}
