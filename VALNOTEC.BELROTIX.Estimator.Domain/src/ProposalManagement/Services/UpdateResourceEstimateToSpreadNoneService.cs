/*
 * Switches a resource estimate to the None spread method by computing an explicit list of spread
 * values and an offset for it. UpdateAsync loads the resource alias, proposal, general info and
 * task, derives the task period when the proposal has one, and gets spread calculation info from
 * ISpreadCalculationInfoService. The injected ISpreadResourceService turns that info into the
 * distribution. GetOffset converts the estimate's start into a count of months or years from the
 * task's start, depending on the proposal timescale.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Estimator.SharedKernel;
    using Estimator.SharedKernel.ValueObjects;
    using Estimator.Domain.ProposalManagement.Model;
    using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
    using VALNOTEC.ProPricer.Data;
    using Task = System.Threading.Tasks.Task;

    public sealed class UpdateResourceEstimateToSpreadNoneService : IUpdateResourceEstimateToSpreadNoneService
    {
        private readonly ISpreadResourceService spreadService;
        private readonly IServiceProvider provider;


        public UpdateResourceEstimateToSpreadNoneService(ISpreadResourceService spreadService, IServiceProvider provider)
        {
            this.spreadService = spreadService ?? throw new ArgumentNullException(nameof(spreadService));
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task UpdateAsync(ResourceEstimate estimate, bool isEquivalentHeads, EntityId proposalId)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }
            var resourceAlias = await provider.GetService<IResourceAliasRepository>().FindByAsync(estimate.Alias);
            bool isHours = (resourceAlias.Identity.RateBand?.InputType ?? resourceAlias.Identity.Resource.InputType) == "Hours";

            var proposal = await provider.GetService<IProposalRepository>().FindByAsync(proposalId);
            if (proposal == null)
            {
                throw new ProposalNotFoundException(proposalId);
            }

            var generalInfo = await provider.GetService<IProposalGeneralInfoRepository>().FindByAsync(proposalId);

            //Calculate TaskPeriod on the estimate
            var precision = generalInfo.Precision;
            var task = await provider.GetService<ITaskRepository>().FindByAsync(estimate.Task);
            if (task == null)
            {
                throw new TaskNotFoundException(estimate.Task);
            }

            var durationService = new DurationConverterService();
            // Without a proposal period the task period stays null, and GetOffset then keeps the
            // offset already stored on the estimate.
            var taskPeriod = proposal.HasPeriod
                                ? durationService.ConvertFrom(task.Duration, proposal.Period)
                                : null;
            // The calculation info is built for the requested flag, not the estimate's current
            // one, so the values match the mode being switched to.
            SpreadCalculationInfo spreadCalculation = await provider.GetService<ISpreadCalculationInfoService>().GetSpreadCalculationInfo(estimate, isEquivalentHeads);

            // Increase the precision of an "Equivalent Heads" value.
            if (isEquivalentHeads && isHours)
            {
                // Equivalent heads for hour-based resources get three extra decimal places; a
                // proposal precision of 2 becomes 5 for this calculation only.
                byte value = (byte)(precision.Value + 3);
                ProposalResourceDecimalPrecision newPrecision = new ProposalResourceDecimalPrecision(value);
                spreadCalculation.UpdatePrecision(newPrecision);
            }

            List<SpreadValue> spreadValues = spreadService.GetSpreadDistribution(spreadCalculation);

            // The offset is computed from the estimate's Duration as it stands before
            // AssignNoneMethod runs.
            estimate.AssignNoneMethod(spreadValues, GetOffset(estimate.Duration, taskPeriod, proposal.Timescale));

            if (estimate.IsEquivalentHeads != isEquivalentHeads)
            {

                // Same flag rule as the other update services: switching off is always applied,
                // switching on only for resources entered in hours.
                if ((isEquivalentHeads && isHours) || !isEquivalentHeads)
                {
                    estimate.UpdateEquivalentHeads(isEquivalentHeads);
                }
            }
        }

        private int GetOffset(Duration duration, Period taskPeriod, VALNOTEC.BELROTIX.Estimator.Data.Proposal.Timescale timescale)
        {
            // With month dates there are no days to compare, so the stored offset
            // is kept.
            if (taskPeriod == null || taskPeriod.DateType == TimeUnit.Month)
            {
                return (int)duration.Offset;
            }

            var durationService = new DurationConverterService();
            var estimatePeriod = durationService.ConvertFrom(duration, taskPeriod);
            if (timescale == VALNOTEC.BELROTIX.Estimator.Data.Proposal.Timescale.Monthly)
            {
                // Month difference across years: a task starting in month 11 and an estimate
                // starting in month 2 of the next year gives 1*12 + (2 - 11) = 3.
                return (estimatePeriod.StartDate.Year - taskPeriod.StartDate.Year) * 12 + (estimatePeriod.StartDate.Month - taskPeriod.StartDate.Month);
            }
            else
            {
                // Any other timescale counts whole years by the year parts alone, so starts in
                // months 12 and 1 of adjacent years give 1.
                return estimatePeriod.StartDate.Year - taskPeriod.StartDate.Year;
            }
        }
    }
}
