using System;
using System.Threading.Tasks;

using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// A service used to ensure the <see cref="TravelEstimate"/>
    /// validity respecting in the Travel context.
    /// </summary>
    public sealed class VerifyTravelEstimateService : IVerifyTravelEstimateService
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="VerifyTravelEstimateService"/> type.
        /// </summary>
        /// <param name="provider">The provider used to supply repository instances.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="provider"/> is <c>null</c>.
        /// </exception>
        public VerifyTravelEstimateService(IServiceProvider provider)
            => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        /// <inheritdoc/>
        public async Task<TravelEstimateVerification> IsDuplicatedAsync(TravelEstimate estimate)
        {
            if (estimate == null) { throw new ArgumentNullException(nameof(estimate)); }

            // Repositories are resolved per call rather than held, so the lookup happens each
            // time; only the task and travel pair decides a duplicate, not the estimate's own
            // identity.
            var repository = this.provider.GetService<ITravelEstimateRepository>();
            bool exists = await repository.ExistsAsync(estimate.Task, estimate.Travel);
            // A verification built with the estimate signals a duplicate; the parameterless one
            // signals none, so callers must read the result instead of expecting an exception.
            return exists ? new TravelEstimateVerification(estimate) : new TravelEstimateVerification();
        }
    }
}
