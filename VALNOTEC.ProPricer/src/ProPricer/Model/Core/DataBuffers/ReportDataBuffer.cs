/*
 * Holds a report's category, its definition string and its access tag set. The set is exposed by
 * reference through the access-tag target interface.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class ReportDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer
    {
        #region fields

        ReportCategory category;
        /// <summary>
        /// The category is assigned through SetReferenceField, not stored directly.
        /// </summary>
        internal ReportCategory Category { get { return category; } set { SetReferenceField(ref category, value); } }
        internal string Definition;

        internal AccessTagSet AccessTagSet;
        /// <summary>
        /// Returns a reference to the field itself, so interface callers read and write this
        /// buffer's own AccessTagSet in place.
        /// </summary>
        ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet { get { return ref AccessTagSet; } }

        #endregion

        #region constructor

        ReportDataBuffer() {}

        #endregion
    }
}
