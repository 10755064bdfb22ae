/*
 * Checks whether an estimate for the same task and resource alias already exists. When one does,
 * the task and alias are loaded to supply their names to a ResourceEstimateVerification that
 * reports the duplicate; otherwise an empty, non-duplicated result is returned.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using System;
    using System.Threading.Tasks;
    using Estimator.SharedKernel;
    using Estimator.Domain.ProposalManagement.Model;

    public sealed class VerifyResourceEstimateService : IVerifyResourceEstimateService
    {
        private readonly IServiceProvider provider;


        public VerifyResourceEstimateService(IServiceProvider provider) => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        
       

        public async Task<ResourceEstimateVerification> IsDuplicatedAsync(ResourceEstimate estimate)
        {
            var estimateRepository = provider.GetService<IResourceEstimateRepository>();
            // Existence is judged only by the task and alias ids; the repositories for names are
            // resolved only when a duplicate is found.
            var taskIsDuplicated = await estimateRepository.ExistsAsync(estimate.Task, estimate.Alias);
            
            if (taskIsDuplicated)
            {
                var taskRepository = provider.GetService<ITaskRepository>();
                var aliasRepository = provider.GetService<IResourceAliasRepository>();
                var task = await taskRepository.FindByAsync(estimate.Task);
                var alias = await aliasRepository.FindByAsync(estimate.Alias);

                // The estimate under check is passed in, so IsDuplicated on the result is true.
                return new ResourceEstimateVerification(estimate, task.Name.Value, alias.Name.Value);
            }

            return new ResourceEstimateVerification();
        }
    }
}
