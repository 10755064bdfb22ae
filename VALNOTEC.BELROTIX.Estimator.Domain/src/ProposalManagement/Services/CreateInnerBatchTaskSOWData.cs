namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

    /// Defines the <see cref="CreateInnerBatchTaskSOWData" />. </summary>
    public sealed class CreateInnerBatchTaskSOWData
    {
        /// <summary> Initializes a new instance of the <see cref="CreateInnerBatchTaskSOWData"/> class. </summary>
        /// <param name="id">The id<see cref="EntityId"/>. </param>
        /// <param name="task">The task<see cref="EntityId"/>. </param>
        /// <param name="attachment">The attachment<see cref="TaskAttachment"/>. </param>
        /// <param name="option">The option<see cref="DuplicateOption"/>. </param>
        /// <param name="content">The content<see cref="byte[]"/>. </param>
        /// <returns> The <see cref="{CreateInnerBatchTaskSOWData}"/>. </returns>
        public CreateInnerBatchTaskSOWData(EntityId id, EntityId task, TaskAttachment attachment, DuplicateOption option, byte[] content = null)
        {
            // No argument is checked for null here; callers must supply what they need.
            this.Id = id;
            this.Task = task;
            this.Attachment = attachment;
            this.Option = option;
            // Content has a public setter, so it can be set after construction, unlike the other
            // properties.
            this.Content = content;
        }

        /// <summary> Gets the Id. </summary>
        public EntityId Id { get; }

        /// <summary> Gets the Task. </summary>
        public EntityId Task { get; private set; }

        /// <summary> Gets the Attachment. </summary>
        public TaskAttachment Attachment { get; private set; }

        /// <summary> Gets the Option. </summary>
        public DuplicateOption Option { get; private set; }

        /// <summary> Gets or sets the Content. </summary>
        public byte[] Content { get; set; }

        /// <summary> Defines the DuplicateOption. </summary>
        public enum DuplicateOption
        {
            /// Defines the Replace. </summary>
            Replace,

            /// Defines the Append. </summary>
            Append
        }

        /// Defines the <see cref="TaskAttachment" />. </summary>
        public sealed class TaskAttachment
        {
            /// <summary> Initializes a new instance of the <see cref="TaskAttachment"/> class. </summary>
            /// <param name="fileName">The fileName<see cref="string"/>. </param>
            /// <param name="content">The content<see cref="byte[]"/>. </param>
            /// <returns> The <see cref="{TaskAttachment}"/>. </returns>
            public TaskAttachment(string fileName, byte[] content = null)
            {
                // FileName is not null-checked here, unlike CreateInnerBatchTaskSOWAttachmentData.
                this.FileName = fileName;
                this.Content = content;
            }

            /// <summary> Gets the FileName. </summary>
            public string FileName { get; private set; }

            /// <summary> Gets the Content. </summary>
            public byte[] Content { get; private set; }
        }
    }
}
