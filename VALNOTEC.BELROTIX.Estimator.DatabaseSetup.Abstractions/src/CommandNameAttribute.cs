/*
 * Attribute that tags a class with a command name, stored as given.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public class CommandNameAttribute : Attribute
    {
        public CommandNameAttribute(string name)
        {
            Name = name;
        }
        public string Name { get; private set; }
    }
}
