/*
 * Holds a resource summary definition string and its access tag set. The set is exposed by
 * reference through the access-tag target interface.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class ResourceSummaryDefinitionDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer
    {
        #region fields

        internal string Definition;

        internal AccessTagSet AccessTagSet;
        /// <summary>
        /// A ref return, so interface callers change this buffer's own AccessTagSet field directly.
        /// </summary>
        ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet { get { return ref AccessTagSet; } }

        #endregion

        #region constructor

        internal ResourceSummaryDefinitionDataBuffer() {}

        #endregion
    }
}
