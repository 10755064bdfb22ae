/*
 * Rejects every password, null or not, with NotSupportedException; the argument is never
 * inspected, so this strategy lets no password through.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model
{
    public class UserWithNoPasswordStrategy : IUserPasswordStrategy
    {
        public Password Process(Password password)
        {
            throw new NotSupportedException("Password is only supported by PROPRICER users.");
        }
    }
}
