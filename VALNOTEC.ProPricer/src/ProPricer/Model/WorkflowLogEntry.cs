/*
 * A read-only record of one workflow log step. It holds the task, the time, the action, the status
 * before and after, the signature flag, comments, role and the user's name and description. One
 * constructor rebuilds an entry from stored log data by resolving ids against the proposal. The
 * other constructor takes live objects that are already resolved.
 */
using System;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using Optional = VALNOTEC.Core.Optional;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class WorkflowLogEntry
    {
        public readonly Task Task;
        public readonly DateTime Time;
        public readonly VALNOTEC.ProPricer.Data.WorkflowAction Action;
        public readonly VALNOTEC.ProPricer.Data.WorkflowStatus PrevStatus;
        public readonly VALNOTEC.ProPricer.Data.WorkflowStatus NextStatus;
        public readonly Boolean Signed;
        public readonly String Comments;
        public readonly WorkflowRole Role;
        public readonly String UserName;
        public readonly String UserDescription;

        /// <summary>
        /// The task, both workflow steps and the role are looked up by id in the proposal. The
        /// stored time is converted to local time.
        /// </summary>
        internal WorkflowLogEntry(Proposal proposal, DataRecord2<WorkflowLogData> record)
        {
            Task = Optional.Value(proposal.Tasks.Find(record.ParentId));

            WorkflowLogData data = record.Data;
            Time = data.Time.ToLocalTime();
            Action = data.Action;
            PrevStatus = new VALNOTEC.ProPricer.Data.WorkflowStatus(Optional.Value(proposal.WorkflowSteps.Find(data.PrevStepId)),
                data.PrevStatus, data.PrevStepOverridden);
            NextStatus = new VALNOTEC.ProPricer.Data.WorkflowStatus(Optional.Value(proposal.WorkflowSteps.Find(data.NextStepId)),
                data.NextStatus, data.NextStepOverridden);
            Signed = data.Signed;
            Comments = data.Comments;
            Role = Optional.Value(proposal.WorkflowRoles.Find(data.RoleId));
            // When the user id resolves to a current user, that user's name and description are
            // used. If the id is missing or cannot be found, the name and description saved in the
            // record are used instead.
            User user = data.UserId.HasValue ? proposal.Parent.Users.Find(data.UserId.Value) : null;
            if (user != null)
            {
                UserName = user.Name;
                UserDescription = user.Description;
            }
            else
            {
                UserName = data.UserName;
                UserDescription = data.UserDescription;
            }
        }

        /// <summary>
        /// The time is stored exactly as passed, with no conversion to local time. The user must
        /// not be null, because its name and description are read directly.
        /// </summary>
        internal WorkflowLogEntry(Task task, DateTime time, VALNOTEC.ProPricer.Data.WorkflowAction action,
            VALNOTEC.ProPricer.Data.WorkflowStatus prevStatus, VALNOTEC.ProPricer.Data.WorkflowStatus nextStatus, Boolean signed, 
            String comments, WorkflowRole role, User user)
        {
            Task = task;
            Time = time;
            Action = action;
            PrevStatus = prevStatus;
            NextStatus = nextStatus;
            Signed = signed;
            Comments = comments;
            UserName = user.Name;
            UserDescription = user.Description;
            Role = role;
        }
    }
}
