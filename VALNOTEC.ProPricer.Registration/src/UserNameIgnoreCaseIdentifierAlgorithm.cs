/*
 * Identifies the machine by the current user name in invariant upper case, so "Admin" and "ADMIN"
 * yield the same single identifier, named UserNameIdentifier1.
 */
using com.softwarekey.Client.Licensing;
using System;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Registration
{
    internal class UserNameIgnoreCaseIdentifierAlgorithm : com.softwarekey.Client.Licensing.UserNameIdentifierAlgorithm
    {
        public override List<SystemIdentifier> GetIdentifiers()
        {
            return new List<SystemIdentifier>()
            {            
                new UserNameIdentifier("UserNameIdentifier1", Environment.UserName.ToUpperInvariant())
            };
        }
    }
}
