/*
 * Moves a travel estimate to a new dated period. The proposal must have a period, and the
 * estimate's task must exist. The task's duration is turned into a dated period inside the
 * proposal period, and the requested period must lie within it. The requested period is then
 * converted back into a duration relative to the task period, and its value and offset are written
 * to the estimate.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelEstimateDurationService : IUpdateTravelEstimateDurationService
    {
        private readonly IServiceProvider provider;

        public UpdateTravelEstimateDurationService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task UpdatePeriodAsync(TravelEstimate estimate, Period period, Proposal proposal)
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

            // Both services are resolved before any validation, but the repository is used only
            // after the proposal-period check passes.
            var taskRepo = this.provider.GetService<ITaskRepository>();
            var convertionService = this.provider.GetService<IDurationConverterService>();

            if (!proposal.HasPeriod)
            {
                throw new ProposalPeriodNotDefinedException(proposal);
            }

            var task = await taskRepo.FindByAsync(estimate.Task);

            if (task == null)
            {
                throw new TaskNotFoundException(estimate.Task);
            }

            var taskPeriod = convertionService.ConvertFrom(task.Duration, proposal.Period);

            // The estimate must fit inside its task's dates. Otherwise
            // TravelEstimatePeriodOutsideOfTaskPeriodException is thrown, carrying the estimate,
            // the requested period and the task period.
            if (!taskPeriod.Contains(period))
            {
                throw new TravelEstimatePeriodOutsideOfTaskPeriodException(estimate, period, taskPeriod);
            }

            // The offset comes out relative to the task period's start, not the proposal's.
            var duration = convertionService.ConvertFrom(period, taskPeriod);

            estimate.Update(duration.Value, duration.Offset);
        }
    }
}
