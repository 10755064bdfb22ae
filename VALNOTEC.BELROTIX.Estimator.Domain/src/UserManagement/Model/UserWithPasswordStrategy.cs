/*
 * Returns the given password unchanged after throwing ArgumentNullException on null; no other
 * check is made on its content here.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model
{
    public class UserWithPasswordStrategy : IUserPasswordStrategy
    {
        public Password Process(Password password)
        {
            if (password == null)
            {
                throw new ArgumentNullException(nameof(password));
            }

            return password;
        }
    }
}
