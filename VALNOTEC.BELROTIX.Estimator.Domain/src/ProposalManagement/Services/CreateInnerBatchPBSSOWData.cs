using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Content class that is used to pass new values into the <see cref="ICreateBatchPBSSOWService.CreateBatchAsync"/>
    /// </summary>
    public sealed class CreateInnerBatchPBSSOWData
    {
        public CreateInnerBatchPBSSOWData(EntityId id, EntityId pbs, PBSAttachment attachment, DuplicateOption option, byte[] content = default)
        {
            Id = id;
            PBS = pbs;
            Attachment = attachment;
            Option = option;
            // May be null, in which case the batch leaves the statement-of-work text untouched and
            // only handles the attachment.
            Content = content;
        }

        /// <summary>
        /// Echoed back as the key of this item's success or failure result, so callers can match
        /// outcomes to their requests.
        /// </summary>
        public EntityId Id { get; }

        /// <summary>
        /// Id of the <see cref="ProposalBreakdownStructure"/> to relate the attachment to.
        /// </summary>
        public EntityId PBS { get; private set; }

        /// <summary>
        /// Optional <see cref="PBSAttachment"/> content to create
        /// </summary>
        public PBSAttachment Attachment { get; private set; }

        /// <summary>
        /// Option used to <see cref="DuplicateOption"/> if the <see cref="byte[]"/> content should be appended or overridden
        /// </summary>
        public DuplicateOption Option { get; private set; }

        /// <summary>
        /// <see cref="byte[]"/> content to append or override.
        /// </summary>
        public byte[] Content { get; set; }

        /// <summary>
        /// File to attach to the breakdown element; its name may be given a numbered suffix if one
        /// already exists there.
        /// </summary>
        public sealed class PBSAttachment
        {
            public PBSAttachment(string fileName, byte[] content = default)
            {
                FileName = fileName;
                Content = content;
            }

            public string FileName { get; private set; }

            public byte[] Content { get; private set; }
        }

        /// <summary>
        /// Replace overwrites the stored statement-of-work bytes; any other value appends the new
        /// bytes after the existing ones.
        /// </summary>
        public enum DuplicateOption
        {
            /// <summary>
            /// Being zero, Replace is the default when no option is set.
            /// </summary>
            Replace = 0,

            Append
        }
    }
}
