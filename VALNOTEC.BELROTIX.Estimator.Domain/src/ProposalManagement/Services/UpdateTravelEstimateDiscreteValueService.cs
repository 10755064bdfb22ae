/*
 * Sets or clears one period value at a given position of a travel estimate. It loads the
 * proposal's curve library, the proposal and the estimate's task, and throws the matching
 * not-found exception if any of them is missing. When the estimate is still spread by a curve or
 * evenly, its current spread is computed first. That distribution goes to AssignNoneMethod along
 * with an offset from GetOffset, and only then is the single position written or removed.
 * GetOffset expresses the estimate's start relative to the task period, in the proposal's
 * timescale.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelEstimateDiscreteValueService : IUpdateTravelEstimateDiscreteValueService
    {
        private readonly IServiceProvider provider;

        public UpdateTravelEstimateDiscreteValueService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task UpdateAsync(TravelEstimate estimate, int position, double? value, EntityId proposalId)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }

            var curveLibrary = await this.provider.GetService<ICurveLibraryRepository>()
                .FindByProposalAsync(proposalId);

            if (curveLibrary == null)
            {
                throw new CurveLibraryDataNotFoundException(proposalId);
            }

            var proposal = await this.provider.GetService<IProposalRepository>()
                .FindByAsync(proposalId);

            if (proposal == null)
            {
                throw new ProposalNotFoundException(proposalId);
            }

            var task = await this.provider.GetService<ITaskRepository>().FindByAsync(estimate.Task);
            if (task == null)
            {
                throw new TaskNotFoundException(estimate.Task);
            }

            var converterService = new DurationConverterService();

            // If the proposal has no period, taskPeriod stays null, and GetOffset then falls back
            // to the duration's raw offset.
            Period taskPeriod = proposal.HasPeriod ? converterService.ConvertFrom(task.Duration, proposal.Period) : null;

            var spreadService = new SpreadResourceService(new DefaultCurveWeightService(curveLibrary.GetSnapshot()));

            // Only curve-based or even estimates are converted. An estimate already holding
            // explicit values skips straight to the single-position edit.
            if (estimate.HasCurve || estimate.Method == SpreadMethod.Even)
            {
                var info = await this.provider.GetService<ISpreadCalculationInfoService>()
                    .GetSpreadCalculationInfo(estimate, false);

                List<SpreadValue> distribution = spreadService.GetSpreadDistribution(info);

                // Only in this branch, the incoming position is shifted by the estimate's duration
                // offset. For example, offset 3 and position 2 give 5.
                position += estimate.Duration.Offset.Value;

                estimate.AssignNoneMethod(distribution, this.GetOffset(estimate.Duration, taskPeriod, proposal.Timescale));
            }

            // A value sets the position rounded to a whole number, for example 12.6 becomes 13. A
            // null value removes whatever is stored at that position.
            if (value.HasValue)
            {
                estimate.SetDiscrete(new SpreadValue(position, PPMath.Round(value.Value, 0)));
            }
            else
            {
                estimate.RemoveDiscrete(position);
            }
        }

        /// <summary>
        /// Returns the raw duration offset when there is no task period or the task period is
        /// month-based. Otherwise it converts the duration to dates inside the task period and
        /// counts how far the estimate starts from the task start.
        /// </summary>
        internal int GetOffset(Duration duration, Period taskPeriod, Timescale timescale)
        {
            if (taskPeriod == null || taskPeriod.DateType == TimeUnit.Month)
            {
                return (int)duration.Offset;
            }

            var converterService = new DurationConverterService();

            var estimatePeriod = converterService.ConvertFrom(duration, taskPeriod);

            if (timescale != Timescale.Monthly)
            {
                // For non-monthly timescales only the calendar-year difference counts, so two
                // starts in the same year give 0 whatever their months.
                return estimatePeriod.StartDate.Year - taskPeriod.StartDate.Year;
            }
            else
            {
                // Counts whole months between the two starts. A task starting in month 3 of year Y
                // and an estimate starting in month 1 of year Y+1 give 1 * 12 + (1 - 3) = 10.
                return ((estimatePeriod.StartDate.Year - taskPeriod.StartDate.Year) * 12) +
                    (estimatePeriod.StartDate.Month - taskPeriod.StartDate.Month);
            }
        }
    }
}
