/*
 * Moves a resource estimate to a new period within its task's period and may switch its
 * equivalent-heads flag. UpdatePeriodAsync checks arguments and state, loads the task and resource
 * alias through the service provider, and turns the task's duration into a concrete period inside
 * the proposal period. It then expresses the requested period relative to that task period, as a
 * value and an offset, before updating the estimate.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using System;
    using System.Threading.Tasks;
    using Estimator.SharedKernel;
    using Estimator.SharedKernel.ValueObjects;
    using Estimator.Domain.ProposalManagement.Model;
    using Task = System.Threading.Tasks.Task;


    public sealed class UpdateResourceEstimateDurationService : IUpdateResourceEstimateDurationService
    {
        private readonly IServiceProvider provider;        


        public UpdateResourceEstimateDurationService(IServiceProvider provider) => this.provider = provider ?? throw new ArgumentNullException(nameof(provider));


        public async Task UpdatePeriodAsync(ResourceEstimate estimate, Period period, Proposal proposal, bool isEquivalentHeads)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (period == null)
            {
                throw new ArgumentNullException(nameof(period));
            }

            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            // Conflicted estimates and proposals without a period are rejected before any
            // repository lookup is made.
            if (estimate.HasConflictedValues)
            {
                throw new ResourceEstimateConflictedDataException(estimate);
            }

            if (!proposal.HasPeriod)
            {
                throw new ProposalPeriodNotDefinedException(proposal);
            }

            var task = await provider.GetService<ITaskRepository>().FindByAsync(estimate.Task);

            var resourceAlias = await provider.GetService<IResourceAliasRepository>().FindByAsync(estimate.Alias);
            // The rate band's input type wins when a rate band is set, otherwise the resource's is
            // used; only the exact string "Hours" counts.
            bool isHours = (resourceAlias.Identity.RateBand?.InputType ?? resourceAlias.Identity.Resource.InputType) == "Hours";

            var durationService = provider.GetService<IDurationConverterService>();
            var taskPeriod = durationService.ConvertFrom(task.Duration, proposal.Period);

            // A period reaching outside the task period throws here, before the estimate is
            // changed.
            if (!taskPeriod.Contains(period))
            {
                throw new ResourceEstimatePeriodOutsideOfTaskPeriodException(estimate, period, taskPeriod);
            }

            var estimateDuration = durationService.ConvertFrom(period, taskPeriod);
            estimate.Update(estimateDuration.Value, estimateDuration.Offset);


            if (estimate.IsEquivalentHeads != isEquivalentHeads)
            {
                // Turning equivalent heads off is always applied; turning it on happens only for
                // hour-based resources, and otherwise the flag stays as it was without an error.
                if ((isEquivalentHeads && isHours) || !isEquivalentHeads)
                {
                estimate.UpdateEquivalentHeads(isEquivalentHeads);
                }
            }

        }
    }
}
