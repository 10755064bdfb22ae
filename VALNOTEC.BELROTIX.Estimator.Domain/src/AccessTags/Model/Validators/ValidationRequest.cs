/*
 * Carries the node being checked, its master as the visitor reports it, and the update along the
 * validator chain. UserTags reads through to Info.UserTags.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.Validators
{
    public sealed class ValidationRequest
    {
        public ValidationRequest(Node node, Node master, UpdateInfo info)
        {
            Node = node;
            Master = master;
            Info = info;
        }

        public Node Node { get; }
        public Node Master { get; }
        public UpdateInfo Info { get; }
        public IEnumerable<EntityId> UserTags { get { return Info.UserTags; } }
    }
}
