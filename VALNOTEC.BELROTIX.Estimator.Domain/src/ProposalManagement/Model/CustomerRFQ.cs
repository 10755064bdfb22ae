/*
 * Wraps a customer RFQ string as a TextValue whose maximum length is 40, and lets a plain string
 * convert to it implicitly.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
  public sealed class CustomerRFQ : TextValue<CustomerRFQ>
  {
    public CustomerRFQ(string value) : base(value)
    {
    }

    protected override int GetMaxLength() => 40;

    public static implicit operator CustomerRFQ(string value)
    {
      return new CustomerRFQ(value);
    }
  }
}
