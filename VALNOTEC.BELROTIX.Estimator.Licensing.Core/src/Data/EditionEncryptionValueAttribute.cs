/*
 * Attribute that tags any code element with one integer, readable back through Value; at most one
 * is allowed per element.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class EditionEncryptionValueAttribute : Attribute
    {
        public EditionEncryptionValueAttribute(int value)
        {
            Value = value;
        }
        public int Value { get; private set; }
    }
}
