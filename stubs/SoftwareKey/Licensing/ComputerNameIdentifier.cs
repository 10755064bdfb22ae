// Stands in for the computer-name identifier and algorithm of the SoftwareKey licence client.
using System;
using System.Collections.Generic;

namespace com.softwarekey.Client.Licensing
{
    public class ComputerNameIdentifier : SystemIdentifier
    {
        private const string TypeName = "ComputerNameIdentifier";

        public ComputerNameIdentifier(string value)
            : base(TypeName + "1", value, null, TypeName)
        {
        }
    }

    /// <summary>
    /// Identifies the system by the name of the computer it runs on.
    /// </summary>
    public class ComputerNameIdentifierAlgorithm : SystemIdentifierAlgorithm
    {
        public ComputerNameIdentifierAlgorithm()
            : base("ComputerName")
        {
        }

        public override List<SystemIdentifier> GetIdentifiers()
        {
            return new List<SystemIdentifier> { new ComputerNameIdentifier(Environment.MachineName.ToUpperInvariant()) };
        }
    }
}
