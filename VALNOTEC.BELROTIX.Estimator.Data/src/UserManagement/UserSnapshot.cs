/*
 * A user account with email and name, password and salt as byte arrays, login count and last
 * login, a disabled flag, login type, external id and security role.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.UserManagement
{
    public sealed class UserSnapshot
    {
        public Guid Id;
        public string Email;
        public string Name;
        public byte[] Password;
        public byte[] Salt;
        public DateTime? LastLogin;
        public int LoginCount;
        public bool Disabled;
        public UserLoginType LoginType;
        public string ExternalId;
        public Guid SecurityRoleId;
    }
}
