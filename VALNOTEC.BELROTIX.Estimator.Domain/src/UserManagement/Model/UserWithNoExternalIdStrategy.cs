/*
 * Rejects every external id, null or not, by throwing NotSupportedException; the argument is never
 * read, so no value gets through this strategy.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model
{
    public class UserWithNoExternalIdStrategy : IUserExternalIdStrategy
    {
        public UserExternalId Process(UserExternalId externalId)
        {
            throw new NotSupportedException("External Id is only supported by non-PROPRICER users.");
        }
    }
}
