/*
 * Holds the per-component access results for one user, copying them into an array at construction.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class CanAccessTaggablesResults
    {
        public CanAccessTaggablesResults(User user, IEnumerable<CanAccessTaggableResult> results)
        {
            User = user ?? throw new ArgumentNullException(nameof(user));
            Results = results.ToArray();
        }

        public User User { get; }

        public CanAccessTaggableResult[] Results { get; }

        /// <summary>
        /// All returns true for an empty array, so a check over no components counts as full
        /// access.
        /// </summary>
        public bool CanAccessAllComponents()
            => Results.All(r => r.CanAccess);
    }
}
