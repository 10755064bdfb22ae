/*
 * Pairs one taggable component with whether the current user may access it. The component is
 * required and the flag is fixed at construction.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class CanAccessTaggableResult
    {
        public CanAccessTaggableResult(ITaggableComponent component, bool canAccess)
        {
            Component = component ?? throw new ArgumentNullException(nameof(component));
            CanAccess = canAccess;
        }

        public ITaggableComponent Component { get; }

        public bool CanAccess { get; }
    }
}
