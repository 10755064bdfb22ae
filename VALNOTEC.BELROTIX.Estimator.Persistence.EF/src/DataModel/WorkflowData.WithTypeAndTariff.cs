using System;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;

#nullable disable

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    /// <summary>
    /// Represents EF model for Workflow.
    /// </summary>
    public class WorkflowData
    {
        /// <summary>
        /// Identifier of the Workflow.
        /// </summary>
        public Guid Id { set; get; }

        /// <summary>
        /// Flag indicating type of the Workflow.
        /// </summary>
        public WorkflowType WorkflowType { set; get; }

        /// <summary>
        /// Identifier of a Proposal related to the WorkflowData.
        /// </summary>
        public Guid? ProposalId { set; get; }

        /// <summary>
        /// Identifier of a Tariff related to the WorkflowData.
        /// </summary>
        public Guid? TariffId { set; get; }
    }
}
