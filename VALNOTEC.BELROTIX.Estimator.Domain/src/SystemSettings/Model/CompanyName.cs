/*
 * Wraps company name text as a TextValue whose maximum length is 100, and lets a plain string
 * convert to it implicitly.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.SystemSettings.Model
{
    public sealed class CompanyName
        : SharedKernel.ValueObjects.TextValue<CompanyName>
    {
        public CompanyName(string value) : base(value)
        {
        }

        protected override int GetMaxLength() => 100;

        public static implicit operator CompanyName(string value) => new CompanyName(value);
    }
}
