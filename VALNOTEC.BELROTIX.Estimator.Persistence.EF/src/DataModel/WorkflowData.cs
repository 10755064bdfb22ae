/*
 * Defines a workflow attached to one proposal, with a byte-coded link type, its steps ordered by
 * their Position, and its admin users.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class WorkflowData
	{
		public Guid Id { get; set; }
		public Guid ProposalId { get; set; }
        public byte LinkType { get; set; }

        //Details
		public ProposalData Proposal { get; set; }
		public ICollection<WorkflowStepData> Steps { get; set; }
        public ICollection<WorkflowAdminData> WorkflowAdmins { get; set; }
	}
}
