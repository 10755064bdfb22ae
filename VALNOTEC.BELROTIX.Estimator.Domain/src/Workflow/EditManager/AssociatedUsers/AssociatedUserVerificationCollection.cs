/*
 * Holds a fixed list of associated-user verifications and looks one up by its target aggregate
 * root; nothing can add or remove entries after construction.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public sealed class AssociatedUserVerificationCollection
    {
        private IList<AssociatedUserVerification>
            verifications;

        public AssociatedUserVerificationCollection(IEnumerable<AssociatedUserVerification> verifications)
        {
            if (verifications == null) throw new ArgumentNullException(nameof(verifications));

            // Copies the input once, so later changes to the caller's sequence are not seen here.
            this.verifications = new List<AssociatedUserVerification>(verifications);
        }

        public AssociatedUserVerification GetVerification(AggregateRoot target)
        {
            // Returns the first verification whose Target matches by ==, so with duplicates the
            // earliest wins; null when none matches.
            return verifications.FirstOrDefault(v => v.Target == target);
        }
    }
}
