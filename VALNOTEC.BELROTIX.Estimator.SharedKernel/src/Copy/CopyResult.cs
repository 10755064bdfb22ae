/*
 * Records one copied item, pairing the source's id, name and parent id with those of the copy and
 * the kind of item.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy
{
    public class CopyResult
    {
        public Guid OldId { get; set; }

        public string OldName { get; set; }

        public Guid? OldParentId { get; set; }

        public Guid NewId { get; set; }

        public string NewName { get; set; }

        public Guid? NewParentId { get; set; }

        public CopyResultType ResultType { get; set; }
    }
}
