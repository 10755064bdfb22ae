/*
 * Base for external identifiers stored as upper-cased names with a 255 limit, with ExternalId as
 * its concrete form. All other validation comes from NameValue.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public abstract class ExternalBaseId<T> : NameValue<T> where T : ExternalBaseId<T>
    {
        public ExternalBaseId(string value)
            : base(value)
        { }

        protected override byte GetMaxLength()
        {
            return 255;
        }

        /// <summary>
        /// Replaces the base pre-processing instead of extending it, so the value is upper-cased
        /// but not trimmed. Null stays null and goes on to Validate.
        /// </summary>
        public override string PreProcess(string value)
        {
            return value?.ToUpper();
        }
    }

    public sealed class ExternalId : ExternalBaseId<ExternalId>
    {
        public ExternalId(string value) : base(value) { }

        public static implicit operator ExternalId(string value) { return new ExternalId(value); }

        public static ExternalId Create(string value)
        {
            return new ExternalId(value);
        }
    }
}
