/*
 * Applies one edit to a resource estimate's discrete values, with the needed context loaded
 * through the service provider. UpdateAsync first checks its inputs. It loads the proposal, its
 * general info and the estimate's alias. It works out whether the alias is entered in hours and
 * shifts the edited position by the estimate's start offset. A curve-based or Load estimate is
 * turned into fixed spread values. If the equivalent-heads flag differs from the estimate's
 * current one, every existing value is converted between hours and heads using monthly accounting
 * hours. Finally the single value is set or removed.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateResourceEstimateDiscreteValueService : IUpdateResourceEstimateDiscreteValueService
    {
        /// <summary>
        /// Resolves repositories and services on every call; the class holds no other state.
        /// </summary>
        private readonly IServiceProvider provider;

        public UpdateResourceEstimateDiscreteValueService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// First step of the calendar lookup: the calendar assigned on the alias identity, or null
        /// when its id is null.
        /// </summary>
        private AccountingCalendar GetAliasLevelCalendar(ResourceAlias alias, AccountingCalendarLibrary library)
        {
            if (!alias.Identity.AccountingCalendar.Id.IsNull)
            {
                return library.GetAccountingCalendarBy(alias.Identity.AccountingCalendar.Id.Value);
            }

            return null;
        }

        /// <summary>
        /// Second step: looks up the alias's resource in the proposal's direct rate table and
        /// returns that element's calendar when one is set.
        /// </summary>
        private async Task<AccountingCalendar> GetElementLevelCalendar(ResourceAlias alias, ProposalGeneralInfo proposalGeneralInfo, AccountingCalendarLibrary library)
        {
            var rateTable = await provider.GetService<IDirectRateTableRepository>().FindByProposalAsync(proposalGeneralInfo.Proposal);
            var element = rateTable.GetElement(alias.Identity.Resource.Id.Value);
            if (element?.AccountingCalendar != null && !element.AccountingCalendar.Id.IsNull)
            {
                return library.GetAccountingCalendarBy(element.AccountingCalendar.Id.Value);
            }

            return null;
        }

        /// <summary>
        /// Last calendar step, before the default hours; both a null reference and a null id count
        /// as unset.
        /// </summary>
        private AccountingCalendar GetProposalLevelCalendar(ProposalGeneralInfo proposalGeneralInfo, AccountingCalendarLibrary library)
        {
            if (proposalGeneralInfo.AccountingCalendar != null && !proposalGeneralInfo.AccountingCalendar.IsNull)
            {
                return library.GetAccountingCalendarBy(proposalGeneralInfo.AccountingCalendar.Value);
            }

            return null;
        }

        /// <summary>
        /// A null value removes the entry at position. Throws if the estimate or proposal id is
        /// null, if the estimate has conflicted values, or if no proposal exists for the id.
        /// </summary>
        public async Task UpdateAsync(ResourceEstimate estimate, EntityId proposalId, Period startDate, int position, double? value, bool isEquivalentHeads)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }

            if (estimate.HasConflictedValues)
            {
                throw new ResourceEstimateConflictedDataException(estimate);
            }

            var proposal = await provider.GetService<IProposalRepository>().FindByAsync(proposalId);
            if (proposal == null)
            {
                throw new ProposalNotFoundException(proposalId);
            }

            var proposalGeneralInfo = await provider.GetService<IProposalGeneralInfoRepository>().FindByAsync(proposalId);
            var alias = await provider.GetService<IResourceAliasRepository>().FindByAsync(estimate.Alias);

            // The rate band's input type wins over the resource's when a rate band is present.
            var isHours = (string)(alias.Identity.RateBand?.InputType ?? alias.Identity.Resource.InputType) == "Hours";
            var valueOffset = GetOffset(estimate.Duration, startDate, proposal.Timescale);

            // Turns the position into an index relative to the estimate; for example, offset 3 and
            // position 5 give 2.
            position -= valueOffset;
            // The computed distribution is written as discrete values at the offset. The position
            // is restored, so the final write in this case uses the position as passed in.
            if (estimate.HasCurve || estimate.Method == SpreadMethod.Load)
            {
                var curveLibrary = await provider.GetService<ICurveLibraryRepository>().FindByProposalAsync(proposalId);
                var spreadService = new SpreadResourceService(new DefaultCurveWeightService(curveLibrary.GetSnapshot()));
                var precision = proposalGeneralInfo.Precision;
                if (isEquivalentHeads & isHours)
                {
                    precision = new ProposalResourceDecimalPrecision((byte)(precision.Value + 3));
                }

                var spreadCalculation = await provider.GetService<ISpreadCalculationInfoService>().GetSpreadCalculationInfo(estimate);
                var spreadValues = spreadService.GetSpreadDistribution(spreadCalculation);
                position += valueOffset;
                estimate.AssignNoneMethod(spreadValues, valueOffset);
            }

            // Converts only when the flag changes. A request for heads on an alias not entered in
            // hours matches neither branch, so its values and flag stay unchanged.
            if (estimate.IsEquivalentHeads != isEquivalentHeads)
            {
                // Without a start date no calendar is looked up. In that case every value is
                // converted with the default account hours.
                var hasStartDate = startDate != null;

                var accountingCalendarLibrary = await provider.GetService<IAccountingCalendarLibraryRepository>()
                    .FindByProposalAsync(proposalGeneralInfo.Proposal);
                var aliasLevelCalendar = hasStartDate ? GetAliasLevelCalendar(alias, accountingCalendarLibrary) : null;
                var elementLevelCalendar = hasStartDate ? await GetElementLevelCalendar(alias, proposalGeneralInfo, accountingCalendarLibrary) : null;
                var proposalLevelCalendar = hasStartDate ? GetProposalLevelCalendar(proposalGeneralInfo, accountingCalendarLibrary) : null;
                // The values are copied to a new list because SetDiscrete changes the estimate
                // while the loop runs.
                var spreadValues = new List<SpreadValue>(estimate.GetDiscreteValues());


                // Matches calendar periods by exact equality with this date. With a start date,
                // the date moves one month per value.
                DateTime date = hasStartDate ? startDate.StartDate : DateTime.Now;
                if (isEquivalentHeads & isHours)
                {
                    foreach (var spreadValue in spreadValues)
                    {
                        // Lookup order is alias calendar, then element calendar, then proposal
                        // calendar, then the proposal's default hours.
                        var accountingHours = aliasLevelCalendar?.AccountingHours?.FirstOrDefault(x => x.Period == date)?.Hours ??
                                              elementLevelCalendar?.AccountingHours?.FirstOrDefault(x => x.Period == date)?.Hours ??
                                              proposalLevelCalendar?.AccountingHours?.FirstOrDefault(x => x.Period == date)?.Hours ??
                                              proposalGeneralInfo.DefaultAccountHours.Value;

                        // Hours to heads: for example, 320 hours at 160 accounting hours give 2
                        // heads. Zero accounting hours give 0 instead of a division error.
                        estimate.SetDiscrete(new SpreadValue(spreadValue.Position, accountingHours != 0 ? spreadValue.Value / accountingHours : 0));

                        if (hasStartDate)
                        {
                            date = date.AddMonths(1);
                        }
                    }

                    // The flag is switched only after all values have been rewritten.
                    estimate.UpdateEquivalentHeads(isEquivalentHeads);
                }
                else if (!isEquivalentHeads)
                {
                    foreach (var spreadValue in spreadValues)
                    {
                        var accountingHours = aliasLevelCalendar?.AccountingHours?.FirstOrDefault(x => x.Period == date)?.Hours ??
                                              elementLevelCalendar?.AccountingHours?.FirstOrDefault(x => x.Period == date)?.Hours ??
                                              proposalLevelCalendar?.AccountingHours?.FirstOrDefault(x => x.Period == date)?.Hours ??
                                              proposalGeneralInfo.DefaultAccountHours.Value;

                        // Heads to hours: for example, 2 heads at 160 accounting hours give 320
                        // hours.
                        estimate.SetDiscrete(new SpreadValue(spreadValue.Position, spreadValue.Value * accountingHours));

                        if (hasStartDate)
                        {
                            date = date.AddMonths(1);
                        }
                    }

                    estimate.UpdateEquivalentHeads(isEquivalentHeads);
                }
            }

            if (value.HasValue)
            {
                estimate.SetDiscrete(new SpreadValue(position, value.Value));
            }
            else
            {
                estimate.RemoveDiscrete(position);
            }
        }

        /// <summary>
        /// Gives the estimate's start offset in the proposal's periods. A missing or monthly task
        /// period uses the duration's own offset.
        /// </summary>
        private int GetOffset(Duration duration, Period taskPeriod, Timescale timescale)
        {
            if (taskPeriod == null || taskPeriod.DateType == TimeUnit.Month)
            {
                return (int)duration.Offset;
            }

            DurationConverterService durationConverter = new DurationConverterService();
            // Converts the duration into dates anchored on the task period, so offsets in other
            // time units are compared by calendar date.
            var calculatedDuration = durationConverter.ConvertFrom(duration, taskPeriod);

            if (timescale != Timescale.Month)
            {
                return calculatedDuration.StartDate.Year - taskPeriod.StartDate.Year;
            }
            else
            {
                // Difference in months. For example, a converted start in month 3 of year Y+1 and
                // a task start in month 11 of year Y give 12 + 3 − 11 = 4.
                return (calculatedDuration.StartDate.Year - taskPeriod.StartDate.Year) * 12 + calculatedDuration.StartDate.Month - taskPeriod.StartDate.Month;
            }
        }
    }
}
