/*
 * Supplies the reason text "exists as Task Label" to the PBSNameException base through GetReason.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public sealed class PBSNameExistsAsTaskNameException : PBSNameException
	{
		public PBSNameExistsAsTaskNameException(PBSName name)
			: base(name)
		{
		}

		protected override string GetReason()
		{
			return "exists as Task Label";
		}
	}
}
