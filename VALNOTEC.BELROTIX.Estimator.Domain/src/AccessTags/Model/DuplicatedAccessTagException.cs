/*
 * DuplicatedException for access tags, supplying the entity type "Access Tag" and the duplicated
 * name through the base's overrides.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public sealed class DuplicatedAccessTagException : DuplicatedException
    {
        private StandardName name;

        public DuplicatedAccessTagException(StandardName name)
            : base()
        {
            // The null check at construction lets GetName read name.Value without a further check.
            this.name = name ?? throw new ArgumentNullException(nameof(name));
        }

        protected override string GetEntityType() => "Access Tag";

        protected override string GetName() => name.Value;
    }
}
