/*
 * Supplies the reason text used when a PBS name is already taken by a custom task field.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
  public sealed class PBSNameExistsAsCustomTaskFieldException : PBSNameException
  {
    public PBSNameExistsAsCustomTaskFieldException(PBSName name) : base(name)
    {
    }

    protected override string GetReason() => "exists as Custom Task Field";
  }
}
