/*
 * Supplies the reason text "exists as Custom Task Field" to the TaskIdException message built from
 * the name.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public sealed class TaskIdExistsAsCustomTaskFieldException : TaskIdException
	{
		public TaskIdExistsAsCustomTaskFieldException(TaskIdName name)
			: base(name)
		{
		}

		protected override string GetReason()
		{
			return "exists as Custom Task Field";
		}
	}
}
