using VALNOTEC.ProPricer.Model.General;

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
        internal VALNOTEC.ProPricer.Model.AccessTagSet AccessTagSet;
        public Folder ParentFolder { get; set; }
        ref VALNOTEC.ProPricer.Model.AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet { get => ref AccessTagSet; }
        private FolderDataBuffer() { }
    }
}
