/*
 * Builds the one sample Proposal from static Data values and returns it as an already-completed
 * task. The custom field definition list is filled first and then attached whole to the Proposal.
 * The user title is put together from two title lines. Duration and the two sort order values are
 * cast to int as they are copied, so the Proposal stores them as int whatever type GetDuration and
 * the Data values have. The context argument is never read, so every call gives the same values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    /// <summary>
    /// nameof yields the text Proposal, so the loader's name follows the model class if that class
    /// is renamed.
    /// </summary>
    [DataLoaderName(nameof(Proposal))]
    public class ProposalInMemoryDataLoader : EstimatorDataLoader<Proposal>
    {
        /// <summary>
        /// Builds the sample proposal with the one custom field definition, the Bidder field.
        /// </summary>
        protected override Task<Proposal> GetDataCore(EstimatorDataRuntimeContext context)
        {
            // The list exists before the Proposal is created so it can be handed over in the
            // initializer. The method adds exactly one definition to it.
            List<TaskCustomFieldDefinition> tcfDefinitions = new List<TaskCustomFieldDefinition>();

            // Required from the sample data is not set here, so the definition keeps the model's
            // default.
            var TCFBidder = new TaskCustomFieldDefinition()
            {
                Id = Data.TCFBidderId,
                Name = Data.TCFBidderName,
                DataType = Data.TCFBidderDataType,
                Position = Data.TCFBidderPosition,
                SortOrder = Data.TCFBidderSortOrder
            };
            // This is the only Add, so TaskCustomFieldDefinitions always holds just the Bidder
            // definition.
            tcfDefinitions.Add(TCFBidder);

            // Dates and duration come from one Period, so they always agree with each other.
            return System.Threading.Tasks.Task.FromResult(new Proposal
            {
                Id = Data.ProposalId,
                Name = Data.ProposalName,
                Version = Data.ProposalVersion,
                Description = Data.ProposalDescription,
                StartDate = Data.ProposalPeriod.StartDate,
                EndDate = Data.ProposalPeriod.EndDate,
                Duration = (int)Data.ProposalPeriod.GetDuration(),
                DecimalPrecision = Data.ProposalDecimalPrecision,
                PBSSortOrder = (int)Data.ProposalPBSSortOrder,
                TaskSortOrder = (int)Data.ProposalTaskSortOrder,
                BurdenRateTableName = Data.ProposalBurdenRateTableName,
                DirectRateTableName = Data.ProposalDirectRateTableName,
                Manager = Data.ProposalManager,
                Number = Data.ProposalNumber,
                RFQ = Data.ProposalRFQ,
                TextLink = Data.ProposalTextLink,
                TaskCustomFieldDefinitions = tcfDefinitions,
                UserTitleDefinition = new UserTitleDefinition { Line1 = Data.ProposalTitleLine1, Line2 = Data.ProposalTitleLine2 },
                CompanyName = Data.CompanyName,
                DateType = Data.ProposalDateType,
            });
        }
    }
}
