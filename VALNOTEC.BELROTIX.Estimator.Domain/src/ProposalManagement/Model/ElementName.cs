/*
 * Name value for PBS elements that reports a maximum length of 255 to its base; a plain string
 * converts implicitly by constructing a new instance.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ElementName : NameValue<ElementName>
    {
        public ElementName(string value) : base(value)
        {
        }

        protected override byte GetMaxLength() => 255;

        public static implicit operator ElementName(string value) => new ElementName(value);
    }
}
