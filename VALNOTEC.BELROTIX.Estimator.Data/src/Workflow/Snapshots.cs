/*
 * Holds workflow data for a proposal: a workflow with its link type and admin users, steps ordered
 * by Position with due dates and associated users, assignments that point a source at a current
 * step, and per-source step overrides with their own due date and users. Steps and overrides share
 * AssociatedUserSnapshot for their user lists.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Workflow
{
    public sealed class AssociatedUserSnapshot
    {
        public Guid User;
    }

    public sealed class WorkflowAdminSnapshot
    {
        /// <summary>
        /// Declared as an auto property, unlike the public fields used by all the other snapshot
        /// types here.
        /// </summary>
        public Guid User { get; set; }
    }


    public sealed class WorkflowSnapshot
    {
        public Guid Id;
        public Guid Proposal;
        public WorkflowLinkType LinkType;
        /// <summary>
        /// Has no initializer, so it is null until assigned, as are the AssociatedUsers lists
        /// below.
        /// </summary>
        public IList<WorkflowAdminSnapshot> AdminUsers;
    }

    public sealed class WorkflowStepAssignmentSnapshot
    {
        public Guid Id;
        public Guid Source;
        public Guid CurrentStep;
        public WorkflowLinkType AssignmentType;
    }

    public sealed class WorkflowStepOverrideSnapshot
    {
        public Guid Id;
        public Guid Source;
        public Guid Step;
        public WorkflowLinkType Type;
        public DateTime? DueDate;
        public IList<AssociatedUserSnapshot> AssociatedUsers;
    }

    public sealed class WorkflowStepSnapshot
    {
        public Guid Id;
        public Guid Proposal;
        public Guid Workflow;
        public string Name;
        public string Description;
        public int Position;
        public bool AutoLock;
        public DateTime? DueDate;
        public IList<AssociatedUserSnapshot> AssociatedUsers;
        /// <summary>
        /// Marks whether this step is the final one in its workflow.
        /// </summary>
        public bool IsLastStep;
    }
}
