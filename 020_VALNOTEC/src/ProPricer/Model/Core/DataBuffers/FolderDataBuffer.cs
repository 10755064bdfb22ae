using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Library.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// Buffers the local state of a business object derived from <see cref="Folder" />.
    /// </summary>
    public sealed class FolderDataBuffer : BONameDataBuffer, IFolderItemDataBuffer, IAccessTagTargetDataBuffer
    {
        /// <summary>
        /// Exposed by reference through the interface so callers can change the set in place.
        /// </summary>
        internal VALNOTEC.ProPricer.Data.AccessTagSet AccessTagSet;
        public Folder ParentFolder { get; set; }
        ref VALNOTEC.ProPricer.Data.AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet { get => ref AccessTagSet; }
        private FolderDataBuffer() { }
    }
}
