// Stands in for the user-name identifier and algorithm of the SoftwareKey licence client.
using System;
using System.Collections.Generic;

namespace com.softwarekey.Client.Licensing
{
    public class UserNameIdentifier : SystemIdentifier
    {
        private const string TypeName = "UserNameIdentifier";

        public UserNameIdentifier(string name, string value)
            : base(name, value, null, TypeName)
        {
        }
    }

    /// <summary>
    /// Identifies the system by the name of the user running it.
    /// </summary>
    public class UserNameIdentifierAlgorithm : SystemIdentifierAlgorithm
    {
        public UserNameIdentifierAlgorithm()
            : base("UserName")
        {
        }

        public override List<SystemIdentifier> GetIdentifiers()
        {
            return new List<SystemIdentifier> { new UserNameIdentifier("UserNameIdentifier1", Environment.UserName) };
        }
    }
}
