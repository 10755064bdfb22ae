/*
 * Changes a proposal's fiscal start month and, on a yearly timescale, protects discrete estimate
 * values. The new month offset is computed from the new start month and the stored fiscal year
 * definition. GetChangesResult then compares the period's start and end years under the old and
 * new offsets. When that result asks for validation, resource and then travel discrete estimates
 * are loaded, and a value at the flagged position aborts the change. Otherwise the proposal may
 * first be told the Increase direction, then the month is stored and its update event raised.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateProposalFiscalStartMonthService : IUpdateProposalFiscalStartMonthService
    {
        private readonly IServiceProvider provider;

        public UpdateProposalFiscalStartMonthService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task UpdateAsync(Proposal proposal, FiscalStartMonth fiscalStartMonth)
        {
            if (proposal is null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            // Because this comes before the period check, resubmitting the same month succeeds
            // even on a proposal without a period.
            if (proposal.FiscalStartMonth == fiscalStartMonth)
            {
                return;
            }

            if (!proposal.HasPeriod)
            {
                throw new InvalidOperationException("Please add a period to the proposal to make changes in fiscal year settings");
            }

            // Only the Year timescale runs the offset and discrete checks. Other timescales store
            // the new month directly.
            if (proposal.Timescale==Timescale.Year)
            {
                //calculate new offset
                var diff = fiscalStartMonth == FiscalStartMonth.JanThruDec ? 0 : (proposal.FiscalYearDefinition == FiscalYearDefinition.FirstMonth ? 1 : 13) - (int)fiscalStartMonth;
                // Compares year boundaries under the current offset against the new one. Example:
                // FirstMonth with month 4 gives 1 - 4 = -3; LastMonth gives 13 - 4 = 9; January
                // always gives 0.
                var result = GetChangesResult(proposal.Period, proposal.FiscalOffset, diff);
                //validate User inputs and estimates
                if (result.Validate)
                {
                    //GetEstimates from database and check if has discretes
                    var estimateRepository = this.provider.GetService<IResourceEstimateRepository>();
                    // HasDiscrete is asked first, so estimates are loaded only when some exist.
                    if (await estimateRepository.HasDiscrete(proposal.Id))
                    {
                        //Get Discrete estimates
                        var estimates = await estimateRepository.GetDiscretes(proposal.Id);

                        //check if any of the discrete estimates has changes in fiscal start year
                        var valid = estimates.Any(e => e.GetDiscreteValues().Any(d => d.Position == result.PositionToValidate));
                        // valid is true when some discrete value sits at PositionToValidate, and
                        // that case rejects the change.
                        if (valid)
                        {
                            throw new ProposalFiscalStartMonthWithDiscreteException();
                        }
                    }

                    // Travel estimates get the same position check and the same exception as
                    // resource estimates.
                    var travelEstimateRepository = this.provider.GetService<ITravelEstimateRepository>();
                    if (await travelEstimateRepository.HasDiscrete(proposal.Id))
                    {
                        //Get Discrete estimates
                        var estimates = await travelEstimateRepository.GetDiscretes(proposal.Id);

                        //check if any of the discrete estimates has changes in fiscal start year
                        var valid = estimates.Any(e => e.GetDiscreteValues().Any(d => d.Position == result.PositionToValidate));
                        if (valid)
                        {
                            throw new ProposalFiscalStartMonthWithDiscreteException();
                        }
                    }
                }

                // Increase is a nullable bool. Null means no event is raised, and a true or false
                // value is passed on as is.
                if (result.Increase is bool)
                {
                    proposal.OnProposalEstimatesWithDiscretesFiscalYearUpdated(result.Increase??false);
                }

            }
            // Storing and raising the event come after every check, so any exception above leaves
            // the month unchanged.
            proposal.Update(fiscalStartMonth);
            proposal.OnProposalFiscalStartMonthUpdated();
        }

        /// <summary>
        /// Shifts the period's start and end by each offset with AddMonths and compares only the
        /// calendar years. The cases are tried in order, and the first match wins.
        /// </summary>
        private FiscalYearResult GetChangesResult(Period period, int currentFiscalOffset, int newFiscalOffset)
        {
            var currentStartDate = period.StartDate.AddMonths(currentFiscalOffset);
            var currentEndDate = period.EndDate.AddMonths(currentFiscalOffset);
            var newStartDate = period.StartDate.AddMonths(newFiscalOffset);
            var newEndDate = period.EndDate.AddMonths(newFiscalOffset);

            // Example: period Jan 2020 to Dec 2022, current offset 0, new offset -3. The new start
            // falls in Oct 2019 and the new end in Sep 2022. Start year 2020 > 2019 and end years
            // are equal, so the result is no validation with Increase true.
            if (currentStartDate.Year > newStartDate.Year && currentEndDate.Year == newEndDate.Year)
            {
                return new FiscalYearResult(false, null, true);
            }
            // Example: period Apr 2020 to Feb 2022, offsets 0 then -3. Start years are both 2020
            // and the end year drops from 2022 to 2021, so position 2022 - 2020 = 2 is validated.
            if (currentEndDate.Year > newEndDate.Year && currentStartDate.Year == newStartDate.Year)
            {
                return new FiscalYearResult(true, currentEndDate.Year - currentStartDate.Year);
            }
            // Example: period Jan 2020 to Feb 2022, offsets 0 then -3. Both years drop, to 2019
            // and 2021, giving validation at position 2 with Increase true.
            if (currentStartDate.Year > newStartDate.Year && currentEndDate.Year > newEndDate.Year)
            {
                return new FiscalYearResult(true, currentEndDate.Year - currentStartDate.Year, true);
            }
            // Example: period Jan 2020 to Dec 2021, offsets -3 then 0. The start year rises from
            // 2019 to 2020 and the end year stays at 2021, so position 0 is validated with
            // Increase false.
            if (currentStartDate.Year < newStartDate.Year && currentEndDate.Year <= newEndDate.Year)
            {
                return new FiscalYearResult(true, 0, false);
            }
            // Every other combination, such as equal years at both ends, gives no validation and
            // no event.
            return new FiscalYearResult(false, null, null);
        }
    }
}
