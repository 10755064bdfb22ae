/*
 * Defines an attribute that attaches one integer to any code element, passed to its constructor
 * and read back through Value.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNOTEC.Registration;

namespace VALNOTEC.ProPricer.Registration
{
    /// <summary>
    /// With AllowMultiple set to false, applying this attribute twice to the same element fails to
    /// compile.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class EditionEncryptionValueAttribute : Attribute
    {
        public EditionEncryptionValueAttribute(int value)
        {
            this.Value = value;
        }
        public int Value { get; private set; }
    }
}
