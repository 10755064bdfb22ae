/*
 * Holds a PBS's content bytes, content type and optional size, without a file name.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class PBSContentSnapshot
    {
        public Guid Id;
        public Guid PBS;
        public ContentType Type;
        public long? Size;
        public byte[] Content;
    }
}
