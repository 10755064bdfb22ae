/*
 * Validates travel identity data without checks of its own. All four flags are set true and every
 * resource and local field key is paired with true, so CreateResourceIdentityService builds from
 * whatever data it is given.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class ValidateTravelIdentityDataService : IValidateTravelIdentityDataService
    {
        public Task<ValidateIdentityDataResult> ValidateAsync(IdentityData identityData)
        {
            var validationResult = new ValidateIdentityDataResult()
            {
                Resource = true,
                IndirectPool = true,
                RateBand = true,
                AccountingCalendar = true,
                ResourceFields = identityData.ResourceFields.Select(f => new KeyValuePair<EntityId, bool>(f.Key, true)).ToList(),
                LocalFields = identityData.LocalFields.Select(f => new KeyValuePair<EntityId, bool>(f.Key, true)).ToList()
            };

            // The result is complete before return, so it is wrapped in a finished task rather
            // than computed asynchronously.
            return Task.FromResult(validationResult);
        }
    }
}
