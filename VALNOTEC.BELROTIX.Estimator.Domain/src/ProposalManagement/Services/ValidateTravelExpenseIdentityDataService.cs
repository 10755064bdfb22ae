/*
 * Validates travel expense identity data without any lookups. Every flag is set true and each
 * resource and local field key is paired with true, so HasErrors comes out false. The result is
 * returned as an already completed task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class ValidateTravelExpenseIdentityDataService : IValidateTravelExpenseIdentityDataService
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

            // Task.FromResult wraps the finished result, which lets the method meet the async
            // interface without awaiting anything.
            return Task.FromResult(validationResult);
        }
    }
}
