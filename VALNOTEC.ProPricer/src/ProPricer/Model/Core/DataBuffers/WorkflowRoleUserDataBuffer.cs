/*
 * Holds the user of a workflow role user and tracks it as a reference, so deleting that user is
 * allowed and then disposes the owner.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// Buffers the local state of a business object derived from <see cref="WorkflowRoleUser" />.
    /// </summary>
    public sealed class WorkflowRoleUserDataBuffer : BODataBuffer
    {

        private User user;

        internal User User { get => user; set => SetReferenceField(ref user, value); }

        private WorkflowRoleUserDataBuffer() { }

        internal new WorkflowRoleUser Owner { get => (WorkflowRoleUser)base.Owner; }

        internal override bool AllowDeleteReferenced(BusinessObject target)
        {
            return true;
        }

        internal override void OnClearTargetReferences(BusinessObject target)
        {
            // The owner is disposed instead of clearing the field, but only while the buffer is
            // active.
            if (IsActive)
                Owner.Dispose();
        }
    }
}
