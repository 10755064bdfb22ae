/*
 * Wraps the PBS field name as a LocalFieldName whose maximum length is 20, and lets a plain string
 * convert to it implicitly.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
  public sealed class PBSName : LocalFieldName<PBSName>
  {
    public PBSName(string name) : base(name)
    {
    }

    protected override byte GetMaxLength() => 20;

    public static implicit operator PBSName(string value)
    {
      return new PBSName(value);
    }
  }
}
