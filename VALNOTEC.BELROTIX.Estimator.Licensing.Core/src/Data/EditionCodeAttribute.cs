/*
 * Tags a member with a short string code, as on each KeyEditionType value; a member can carry at
 * most one.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class EditionCodeAttribute : Attribute
    {
        public EditionCodeAttribute(string code)
        {
            EditionCode = code;
        }

        public string EditionCode { get; private set; }
    }
}
