using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// The <see cref="CreateInnerBatchPBSElementData"/> class.
    /// </summary>
    public class CreateInnerBatchPBSElementData
    {
        /// <summary>
        /// Unlike the other fields, this is a Guid, not an EntityId.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the CreateInnerBatchPBSElementData.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the CreateInnerBatchPBSElementData.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Kept as a string rather than an id.
        /// </summary>
        public string Parent { get; set; }

        public string ParentText { get; set; }

        /// <summary>
        /// Gets or sets the flag indicating that will have a connection with the estimate module.
        /// </summary>
        public bool SupportsEstimates { get; set; } = true;
    }
}
