using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Model.General;
using VALNOTEC.BelroTix.Model.Core.DataBuffers;

namespace VALNOTEC.BelroTix.Model.Core
{
    /// <summary>
    /// Internal attachment container that exposes its raw data buffer and its large-object
    /// category.
    /// </summary>
    internal interface ICoreAttachmentContainer : IAttachmentContainer, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent
    {
        /// <summary>
        /// The buffer is settable, so replacing it swaps all attachment data at once.
        /// </summary>
        AttachmentCollectionBuffer DataBuffer { get; set; }
        LobCategory LobCategory { get; }
    }
}
