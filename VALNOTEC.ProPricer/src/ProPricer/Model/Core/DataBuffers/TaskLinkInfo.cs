/*
 * Mutable value type pairing a predecessor Task with a successor Task in two internal fields.
 */
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    internal struct TaskLinkInfo
    {
        internal Task Predecessor;
        internal Task Successor;
    }
}
