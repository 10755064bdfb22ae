namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using SharedKernel;
    using SharedKernel.ValueObjects;

    /// <summary>
    ///     This class represents the PBSBOEAttachment content.
    /// </summary>
    public class PBSBOEAttachmentContent : ContentBase
    {
        /// <summary>
        /// Constructor of The object.
        /// </summary>
        /// <param name="pbsBOEAttachmentId">An <see cref="EntityId"/>.</param>
        /// <param name="content">An array of byte.</param>
        public PBSBOEAttachmentContent(
            EntityId pbsBOEAttachmentId,
            byte[] content)
            : base(
                pbsBOEAttachmentId,
                content)
        {
        }
    }
}
