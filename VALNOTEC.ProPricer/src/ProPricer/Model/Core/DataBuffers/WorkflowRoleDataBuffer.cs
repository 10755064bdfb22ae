using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// Buffers the local state of a business object derived from <see cref="WorkflowRole" />.
    /// </summary>
    public sealed class WorkflowRoleDataBuffer : BOStandardDataBuffer
    {
        /// <summary>
        /// Stored as a plain field with no reference tracking.
        /// </summary>
        internal WorkflowAllowedActions AllowedActions;

        private WorkflowRoleDataBuffer() { }

        internal new WorkflowRole Owner { get => (WorkflowRole)base.Owner; }
    }
}
