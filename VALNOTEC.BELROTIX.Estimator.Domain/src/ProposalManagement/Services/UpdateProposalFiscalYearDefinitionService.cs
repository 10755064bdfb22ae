/*
 * Changes a proposal's fiscal year definition using the same year-shift rule as the start-month
 * update. The difference is that the new offset combines the incoming definition with the stored
 * start month. On a yearly timescale, GetChangesResult compares the period's boundary years under
 * the stored FiscalOffset and the new offset. A flagged position is then checked against resource
 * and travel discrete estimates before anything is written. If the checks pass, the definition is
 * stored and OnProposalFiscalYearDefinitionUpdated raised. That event may be preceded by the
 * estimates event when Increase is set.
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
    public sealed class UpdateProposalFiscalYearDefinitionService : IUpdateProposalFiscalYearDefinitionService
    {
        private readonly IServiceProvider provider;

        public UpdateProposalFiscalYearDefinitionService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task UpdateAsync(Proposal proposal, FiscalYearDefinition fiscalYearDefinition)
        {
            if (proposal is null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            // Resubmitting the current definition returns before the period check, so it never
            // fails.
            if (proposal.FiscalYearDefinition == fiscalYearDefinition)
            {
                return;
            }

            if (!proposal.HasPeriod)
            {
                throw new InvalidOperationException("Please add a period to the proposal to make changes in fiscal year settings");
            }

            // Non-yearly timescales skip the discrete checks and just store the definition.
            if (proposal.Timescale == Timescale.Year)
            {
                //calculate new offset
                var diff = proposal.FiscalStartMonth == FiscalStartMonth.JanThruDec ? 0 : (fiscalYearDefinition == FiscalYearDefinition.FirstMonth ? 1 : 13) - (int)proposal.FiscalStartMonth;
                // The new offset uses the incoming definition with the stored start month.
                // Example: month 7 gives 1 - 7 = -6 for FirstMonth and 13 - 7 = 6 for
                // LastMonth; January always gives 0.
                var result = GetChangesResult(proposal.Period, proposal.FiscalOffset, diff);
                // Only results that name a position trigger estimate loading. Either estimate kind
                // holding a value at that position throws
                // ProposalFiscalYearDefinitionWithDiscreteException.
                if (result.Validate)
                {
                    //GetEstimates from database and check if has discretes
                    var estimateRepository = this.provider.GetService<IResourceEstimateRepository>();
                    // Estimates are fetched only after HasDiscrete confirms some exist.
                    if (await estimateRepository.HasDiscrete(proposal.Id))
                    {
                        //Get Discrete estimates
                        var estimates = await estimateRepository.GetDiscretes(proposal.Id);

                        //check if any of the discrete estimates has changes in fiscal start year
                        var valid = estimates.Any(e => e.GetDiscreteValues().Any(d => d.Position == result.PositionToValidate));
                        if (valid)
                        {
                            throw new ProposalFiscalYearDefinitionWithDiscreteException();
                        }
                    }

                    var travelEstimateRepository = this.provider.GetService<ITravelEstimateRepository>();
                    // Travel estimates are checked after resource estimates. The first match in
                    // either list ends the call.
                    if (await travelEstimateRepository.HasDiscrete(proposal.Id))
                    {
                        //Get Discrete estimates
                        var estimates = await travelEstimateRepository.GetDiscretes(proposal.Id);

                        //check if any of the discrete estimates has changes in fiscal start year
                        var valid = estimates.Any(e => e.GetDiscreteValues().Any(d => d.Position == result.PositionToValidate));
                        if (valid)
                        {
                            throw new ProposalFiscalYearDefinitionWithDiscreteException();
                        }
                    }
                }

                // A null Increase raises nothing here. A true or false value is forwarded to the
                // proposal unchanged.
                if (result.Increase is bool)
                {
                    proposal.OnProposalEstimatesWithDiscretesFiscalYearUpdated(result.Increase??false);
                }

            }
            // This runs only after every check has passed, so a rejected change leaves the
            // definition as it was.
            proposal.Update(fiscalYearDefinition);
            proposal.OnProposalFiscalYearDefinitionUpdated();
        }

        /// <summary>
        /// Uses AddMonths to move both ends of the period by each offset, then tests calendar years
        /// in a fixed order. It returns the first case that matches.
        /// </summary>
        private FiscalYearResult GetChangesResult(Period period, int currentFiscalOffset, int newFiscalOffset)
        {
            var currentStartDate = period.StartDate.AddMonths(currentFiscalOffset);
            var currentEndDate = period.EndDate.AddMonths(currentFiscalOffset);
            var newStartDate = period.StartDate.AddMonths(newFiscalOffset);
            var newEndDate = period.EndDate.AddMonths(newFiscalOffset);

            // Example with start month 7: offset 6 for LastMonth, -6 for FirstMonth. Here the
            // start year must drop while the end year holds, which yields no validation and
            // Increase true.
            if (currentStartDate.Year > newStartDate.Year && currentEndDate.Year == newEndDate.Year)
            {
                return new FiscalYearResult(false, null, true);
            }
            // The end year drops while the start year holds. The position to validate is the
            // current span of years, end year minus start year.
            if (currentEndDate.Year > newEndDate.Year && currentStartDate.Year == newStartDate.Year)
            {
                return new FiscalYearResult(true, currentEndDate.Year - currentStartDate.Year);
            }
            // Example: period Jan 2020 to Dec 2021, switching LastMonth to FirstMonth with month 7
            // (offset 6 to -6). The start moves from Jul 2020 to Jul 2019 and the end from Jun
            // 2022 to Jun 2021, so position 2022 - 2020 = 2 is validated with Increase true.
            if (currentStartDate.Year > newStartDate.Year && currentEndDate.Year > newEndDate.Year)
            {
                return new FiscalYearResult(true, currentEndDate.Year - currentStartDate.Year, true);
            }
            // The reverse switch on the same period, offset -6 to 6, moves the start from 2019 to
            // 2020 and the end from 2021 to 2022. The result is validation at position 0 with
            // Increase false.
            if (currentStartDate.Year < newStartDate.Year && currentEndDate.Year <= newEndDate.Year)
            {
                return new FiscalYearResult(true, 0, false);
            }
            // Anything else, including unchanged years at both ends, needs no validation and
            // raises no event.
            return new FiscalYearResult(false, null, null);
        }
    }
}
