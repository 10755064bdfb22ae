/*
 * Wraps a business unit string as a TextValue whose maximum length is 40, and lets a plain string
 * convert to it implicitly.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
  public sealed class BusinessUnit : TextValue<BusinessUnit>
  {
    public BusinessUnit(string value) : base(value)
    {
    }

    protected override int GetMaxLength() => 40;

    public static implicit operator BusinessUnit(string value)
    {
      return new BusinessUnit(value);
    }
  }
}
