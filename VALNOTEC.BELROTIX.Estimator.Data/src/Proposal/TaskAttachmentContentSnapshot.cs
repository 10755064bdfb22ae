/*
 * Holds one file attached to a task: its content type, file name, optional size and raw bytes.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class TaskAttachmentContentSnapshot
    {
        public Guid Id;
        public Guid Task;
        public ContentType Type;
        public string FileName;
        public long? Size;
        public byte[] Content;
    }
}
