/*
 * Rejects a custom task field name that matches, ignoring case, the PBS name or the task-id name
 * stored in a proposal's general info. It loads the general info for the proposal and throws
 * ProposalNotFoundException when there is none. It throws a specific exception for each kind of
 * clash and returns normally otherwise. RenameTaskCustomFieldService calls it through
 * IValidateCustomTaskFieldNameService.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using System;
    using System.Threading.Tasks;
    using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
    using Task = System.Threading.Tasks.Task;

    /// <summary>Defines the <see cref="ValidateCustomTaskFieldNameService" /></summary>
    public sealed class ValidateCustomTaskFieldNameService : IValidateCustomTaskFieldNameService
    {
        /// <summary>Defines the generalInfoRepository</summary>
        private readonly IProposalGeneralInfoRepository generalInfoRepository;

        /// <summary>Initializes a new instance of the <see cref="ValidateCustomTaskFieldNameService"/> class.</summary>
        /// <param name="generalInfoRepository">The generalInfoRepository<see cref="IProposalGeneralInfoRepository"/></param>
        /// <returns>The <see cref="{ValidateCustomTaskFieldNameService}"/></returns>
        public ValidateCustomTaskFieldNameService(IProposalGeneralInfoRepository generalInfoRepository)
        {
            if (generalInfoRepository == null)
                throw new ArgumentNullException(nameof(generalInfoRepository));

            this.generalInfoRepository = generalInfoRepository;
        }

        /// <summary>The ValidateAsync</summary>
        /// <param name="proposal">The proposal<see cref="EntityId"/></param>
        /// <param name="name">The name<see cref="TaskCustomFieldName"/></param>
        /// <returns>The <see cref="Task"/></returns>
        public async Task ValidateAsync(EntityId proposal, TaskCustomFieldName name)
        {
            // Only name is null-checked; proposal goes to the repository as given.
            if (name is null)
                throw new ArgumentNullException(nameof(name));

            var generalInfo = await generalInfoRepository.FindByAsync(proposal, null);
            if (generalInfo is null)
                throw new ProposalNotFoundException(proposal);

            // OrdinalIgnoreCase compares characters without culture rules, so "Phase" and "PHASE"
            // clash. The PBS name is checked first, so a name matching both labels raises the PBS
            // exception.
            if (generalInfo.PBSName.Value.Equals(name.Value, StringComparison.OrdinalIgnoreCase))
                throw new CustomTaskFieldNameExistsAsPBSNameException(name);

            // Reached only when the PBS check passed; if this comparison also passes, the method
            // completes without throwing.
            if (generalInfo.TaskIdName.Value.Equals(name.Value, StringComparison.OrdinalIgnoreCase))
                throw new CustomTaskFieldNameExistsAsTaskIdException(name);
        }
    }
}
