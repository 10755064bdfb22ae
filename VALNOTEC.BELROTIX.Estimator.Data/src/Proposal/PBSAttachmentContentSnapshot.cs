/*
 * Holds one file attached to a PBS: its content type, file name, optional size and raw bytes.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class PBSAttachmentContentSnapshot
    {
        public Guid Id;
        public Guid PBS;
        public ContentType Type;
        public string FileName;
        public long? Size;
        public byte[] Content;
    }
}
