/*
 * Standard data buffer for a resource set that carries an AccessTagSet and exposes it through
 * IAccessTagTargetDataBuffer.
 */
using System.Runtime.CompilerServices;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class ResourceSetDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer
    {
        internal AccessTagSet AccessTagSet;

        /// <summary>
        /// Returns a reference to the field, so callers using the interface change this buffer's
        /// AccessTagSet in place.
        /// </summary>
        ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet
        {
            get { return ref this.AccessTagSet; }
        }

        private ResourceSetDataBuffer() { }
    }
}
