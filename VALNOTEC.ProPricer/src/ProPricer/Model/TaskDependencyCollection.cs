/*
 * Base for a task's predecessor and successor views. Subclasses choose which links belong through
 * GetTaskLinks and route Add and Clear to the shared TaskLinkCollection. Enumeration copies those
 * links into TaskDependency values while the parent's synchronization scope is open.
 * TaskLinkCollection raises Changed through OnChanged whenever a link touching the parent task
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model
{
    public abstract class TaskDependencyCollection : IEnumerable<TaskDependency>, INotifyChanged
    {
        internal TaskDependencyCollection(Task parent)
        {
            Parent = parent;
        }

        public Task Parent { get; private set; }

        internal TaskLinkCollection TaskLinks
        {
            // All tasks of one proposal share this single collection, reached through the task's
            // parent proposal.
            get { return Parent.Parent.TaskLinks; }
        }

        #region Команды

        public abstract void Add(Task task, TaskLinkType type, TaskLinkLagType lagType, int lag);

        public abstract void Clear();

        internal abstract IEnumerable<TaskLink> GetTaskLinks();

        #endregion

        #region INotifyChanged

        public event EventHandler Changed;

        /// <summary>
        /// Called by TaskLinkCollection.OnChanged, for both the predecessor and the successor view
        /// of each affected task.
        /// </summary>
        internal void OnChanged()
        {
            if (Changed != null)
                Changed.SafeInvoke(this);
        }

        #endregion

        #region IEnumerable<TaskDependency>

        /// <summary>
        /// The links are copied into a buffer inside the scope, so the caller iterates a snapshot.
        /// This matters because FindSuccessors returns a deferred query that must run while the
        /// scope is still open.
        /// </summary>
        public IEnumerator<TaskDependency> GetEnumerator()
        {
            using (Parent.OpenSynchronizationScope())
            {
                var values = new DequeBuffer<TaskDependency>(0);

                foreach (TaskLink taskLink in GetTaskLinks())
                    values.Add(new TaskDependency(taskLink));

                return values.GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
