/*
 * Upper-cased, trimmed key derived from a StandardName's text, checked with every NameValue rule
 * and a limit of 255.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class StandardKeyName : NameValue<StandardKeyName>
    {
        /// <summary>
        /// A null name enters the base pipeline as a null value before this check runs.
        /// </summary>
        public StandardKeyName(StandardName name) : base(name?.Value)
        {
            if(name == null)
                throw new ArgumentNullException(nameof(name));
        }

        protected override byte GetMaxLength()
        {
            return 255;
        }

        public override string PreProcess(string value)
        {
            return base.PreProcess(value)?.ToUpper();
        }

        public static implicit operator StandardKeyName(StandardName value) { return new StandardKeyName(value); }
    }
}
