/*
 * Public read-only view over one internal TaskLink; each property reads through to that link when
 * it is accessed.
 */
using System;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model
{
    public struct TaskDependency
    {
        internal TaskDependency(TaskLink taskLink)
        {
            TaskLink = taskLink;
        }

        internal TaskLink TaskLink { get; private set; }

        public Task Predecessor
        {
            get { return TaskLink.Predecessor; }
        }

        public Task Successor
        {
            get { return TaskLink.Successor; }
        }

        public TaskLinkType Type
        {
            get { return TaskLink.Type; }
        }

        public TaskLinkLagType LagType
        {
            get { return TaskLink.LagType; }
        }

        public int Lag
        {
            get { return TaskLink.Lag; }
        }

        /// <summary>
        /// Reads TaskLink.LagInLagType, which is the stored lag divided by a per-unit factor. For
        /// example, a Lag of 960 with Days gives 2, and with Hours gives 16.
        /// </summary>
        public double LagInLagType
        {
            get { return TaskLink.LagInLagType; }
        }
    }
}
