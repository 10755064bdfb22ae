/*
 * Returns the given external id unchanged and throws ArgumentNullException on null, so a user
 * handled by this strategy cannot be given a null external id.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model
{
    public class UserWithExternalIdStrategy : IUserExternalIdStrategy
    {
        public UserExternalId Process(UserExternalId externalId)
        {
            if (externalId == null)
            {
                throw new ArgumentNullException(nameof(externalId));
            }

            return externalId;
        }
    }
}
