/*
 * Internal contract for attachment containers. It builds on the public attachment container and
 * core component contracts and adds a settable AttachmentCollectionBuffer and a LobCategory.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreAttachmentContainer : IAttachmentContainer, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent
    {
        AttachmentCollectionBuffer DataBuffer { get; set; }
        LobCategory LobCategory { get; }
    }
}
