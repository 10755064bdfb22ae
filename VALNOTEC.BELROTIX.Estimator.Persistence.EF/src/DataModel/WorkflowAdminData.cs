/*
 * Links one user to one workflow as an admin, joined by WorkflowId and UserId.
 */
using System;
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class WorkflowAdminData
	{
		public Guid WorkflowId { get; set; }
		public Guid UserId { get; set; }
		public WorkflowData Workflow { get; set; }
        public UserData User { get; set; }
	}
}
