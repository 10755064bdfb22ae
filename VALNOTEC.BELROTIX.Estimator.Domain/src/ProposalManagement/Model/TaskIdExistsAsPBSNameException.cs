/*
 * Supplies the reason text "exists as PBS Label" to the TaskIdException base message.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public sealed class TaskIdExistsAsPBSNameException : TaskIdException
	{
		public TaskIdExistsAsPBSNameException(TaskIdName name)
			: base(name)
		{
		}

		protected override string GetReason()
		{
			return "exists as PBS Label";
		}
	}
}
