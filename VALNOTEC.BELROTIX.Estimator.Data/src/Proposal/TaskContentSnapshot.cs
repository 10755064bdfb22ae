/*
 * Holds a task's content bytes, content type and optional size, without a file name.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class TaskContentSnapshot
    {
        public Guid Id;
        public Guid Task;
        public ContentType Type;
        public long? Size;
        public byte[] Content;
    }
}
