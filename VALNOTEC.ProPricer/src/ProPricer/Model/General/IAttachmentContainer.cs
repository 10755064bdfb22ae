/*
 * Editable core object that exposes its AttachmentCollection.
 */
using VALNOTEC.ProPricer.Data;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IAttachmentContainer: ICoreEditableObject
    {
        AttachmentCollection Attachments { get; }
    }
}
