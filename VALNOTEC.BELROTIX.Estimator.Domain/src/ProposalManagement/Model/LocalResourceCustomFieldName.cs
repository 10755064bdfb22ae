/*
 * Name value for a custom resource field. It is capped at 40 characters and, on top of the base
 * validation, rejects square brackets. Strings convert to it implicitly.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class LocalResourceCustomFieldName : NameValue<TaskCustomFieldName>
    {
        private static readonly char[] InvalidChars = new[] { '[', ']' };

        public LocalResourceCustomFieldName(string value) : base(value) { }

        protected override byte GetMaxLength() => 40;

        protected override void Validate(string value)
        {
            base.Validate(value);

            // base.Validate runs first. The message then names the first bracket found, so for
            // "Cost]" it reports ']'.
            if (value.IndexOfAny(LocalResourceCustomFieldName.InvalidChars) >= 0)
            {
                throw new ArgumentException($"Text value can not contains '{value.ElementAt(value.IndexOfAny(LocalResourceCustomFieldName.InvalidChars))}' characters.");
            }
        }

        public static implicit operator LocalResourceCustomFieldName(string value) => new LocalResourceCustomFieldName(value);
    }
}
