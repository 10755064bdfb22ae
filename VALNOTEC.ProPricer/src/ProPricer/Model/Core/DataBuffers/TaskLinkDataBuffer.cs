using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// Buffers the local state of a business object derived from <see cref="TaskLink" />.
    /// </summary>
    internal sealed class TaskLinkDataBuffer : BODataBuffer
    {
        /// <summary>
        /// Plain fields, stored without reference tracking.
        /// </summary>
        internal TaskLinkType Type;
        internal TaskLinkLagType LagType;
        internal int Lag;

        private TaskLinkDataBuffer() { }

        internal new TaskLink Owner { get => (TaskLink)base.Owner; }
    }
}
