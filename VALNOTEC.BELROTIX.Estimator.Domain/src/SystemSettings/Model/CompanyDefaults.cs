/*
 * Holds the company name setting as an aggregate and converts it to and from a
 * CompanyDataSnapshot. The snapshot stores the name as a plain string, and CreateFrom turns it
 * back into a CompanyName through that type's implicit string conversion.
 */
using VALNOTEC.BELROTIX.Estimator.Data.SystemSettings;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.SystemSettings.Model
{
    public sealed class CompanyDefaults :
        AggregateRoot
    {
        private CompanyName name;

        private CompanyDefaults(EntityId id, CompanyName name) : base(id)
        {
            this.name = name;
        }

        public CompanyName Name => name;

        public void UpdateName(CompanyName name)
        {
            this.name = name;
        }

        public CompanyDataSnapshot GetSnapshot()
        {
            // Reads name.Value, so the aggregate needs a name set before a snapshot is taken.
            return new CompanyDataSnapshot
            {
                Id = id,
                Name = name.Value
            };
        }

        public static class Factory
        {
            public static CompanyDefaults Create(EntityId id, CompanyName name)
            {
                return new CompanyDefaults(id, name);
            }

            public static CompanyDefaults CreateFrom(CompanyDataSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                // The cast runs the CompanyName constructor, so stored text goes through the same
                // TextValue rules as a name set through UpdateName.
                return new CompanyDefaults(snapshot.Id, (CompanyName)snapshot.Name);
            }
        }
    }
}
