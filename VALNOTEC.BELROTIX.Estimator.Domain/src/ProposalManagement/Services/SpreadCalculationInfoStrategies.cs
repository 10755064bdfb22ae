/*
 * Gathers the inputs for a spread calculation from the estimate's task, proposal and related data.
 * The factory picks a strategy by EstimateType, and any other type throws
 * InvalidOperationException. The shared base class loads the task and proposal through cached
 * repositories and converts the estimate's duration into a calendar period. The resource strategy
 * also adjusts precision for equivalent heads, while the travel strategy always uses precision 0.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

using System;
using System.Threading.Tasks;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// T is the concrete estimate type; the container passed in must be that type, because the
    /// constructor casts it directly.
    /// </summary>
    public class EstimateBaseInfo<T> where T : AggregateRoot
    {
        protected readonly IServiceProvider provider;

        private readonly ITaskRepository TaskRepository;
        private readonly IProposalRepository ProposalRepository;
        private readonly ITaskCache TaskCache;
        private readonly IProposalCache ProposalCache;

        public EstimateBaseInfo(IServiceProvider provider, ISpreadContainer container)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

            TaskRepository = provider.GetService<ITaskRepository>();
            ProposalRepository = provider.GetService<IProposalRepository>();
            TaskCache = provider.GetService<ITaskCache>();
            ProposalCache = provider.GetService<IProposalCache>();

            // A container that is not a T makes this cast throw InvalidCastException.
            Estimate = (T)container;
        }

        /// <summary>
        /// Lookups go through the repository together with its cache, so repeated calls for the
        /// same id can reuse loaded data.
        /// </summary>
        public async Task<Task> GetTask(EntityId task)
        {
            return await TaskRepository.FindByAsync(task, TaskCache);
        }

        public async Task<Proposal> GetProposal(EntityId proposal)
        {
            return await ProposalRepository.FindByAsync(proposal, ProposalCache);
        }

        public T Estimate { get; }

        /// <summary>
        /// Returns null when the proposal has no period. Otherwise the task duration is placed
        /// inside the proposal period, and the estimate duration is placed inside that task period.
        /// </summary>
        protected Period GetEstimatePeriod(Proposal proposal, Task task, Duration estimateDuration)
        {
            if (!proposal.HasPeriod)
            {
                return null;
            }

            var durationConverter = provider.GetService<IDurationConverterService>();

            var taskPeriod = durationConverter.ConvertFrom(task.Duration, proposal.Period);
            // The estimate period is converted to a TimePeriod in the proposal's date type before
            // shifting, because Shift works on that type.
            var estimatePeriod = ConvertFrom(durationConverter.ConvertFrom(estimateDuration, taskPeriod), proposal.DateType);

            // The period is shifted by the proposal's fiscal offset and then converted back to a
            // Period that keeps the TimePeriod's unit.
            return ConvertFrom(estimatePeriod.Shift(proposal.FiscalOffset));
        }

        /// <summary>
        /// Builds start and end time frames from the period's dates, both in dateType.
        /// </summary>
        private VALNOTEC.ProPricer.Data.TimePeriod ConvertFrom(Period source, VALNOTEC.ProPricer.Data.TimeUnit dateType)
        {
            var start = new VALNOTEC.ProPricer.Data.TimeFrame(source.StartDate, dateType);
            var end = new VALNOTEC.ProPricer.Data.TimeFrame(source.EndDate, dateType);

            return new VALNOTEC.ProPricer.Data.TimePeriod(unit: dateType, start: start, end: end);
        }

        private Period ConvertFrom(VALNOTEC.ProPricer.Data.TimePeriod source)
        {
            return new Period(source.Start.Value.Value, source.End.Value.Value, source.Unit);
        }
    }

    public sealed class ResourceEstimateInfoStrategy : EstimateBaseInfo<ResourceEstimate>, ISpreadCalculationInfoStrategy
    {
        public ResourceEstimateInfoStrategy(IServiceProvider provider, ISpreadContainer container)
            : base(provider, container)
        { }

        /// <summary>
        /// The alias, task, proposal and general info are each loaded through their caches, and
        /// precision starts from the proposal's general info.
        /// </summary>
        public async Task<SpreadCalculationInfo> GetInfoAsync(bool isEquivalentHeads)
        {
            var aliasRepository = provider.GetService<IResourceAliasRepository>();
            var generalInfoRepository = provider.GetService<IProposalGeneralInfoRepository>();
            var aliasCache = provider.GetService<IResourceAliasCache>();
            var generalInfoCache = provider.GetService<IProposalGeneralInfoCache>();

            var alias = await aliasRepository.FindByAsync(Estimate.Alias, aliasCache);
            var task = await GetTask(Estimate.Task);
            var proposal = await GetProposal(task.Proposal);
            var generalInfo = await generalInfoRepository.FindByAsync(proposal.Id, generalInfoCache);

            // Uses the rate band's input type when RateBand is non-null, otherwise the resource's;
            // only "Hours" counts.
            var typeHasExcludedRateBandInput = (string)(alias.Identity.RateBand?.InputType ?? alias.Identity.Resource.InputType) == "Hours";

            var precision = generalInfo.Precision;
            if (isEquivalentHeads && typeHasExcludedRateBandInput)
            {
                // For equivalent heads on an "Hours" input, three extra decimal places are
                // allowed; for example, a precision of 2 becomes 5.
                precision = new ProposalResourceDecimalPrecision((byte)(precision.Value + 3));
            }

            var estimatePeriod = GetEstimatePeriod(proposal, task, Estimate.Duration);

            // task.Duration.Offset.Value becomes the TaskOffset; estimatePeriod may be null when
            // the proposal has no period.
            return new SpreadCalculationInfo(precision, Estimate, task.Duration.Offset.Value, proposal.Timescale, estimatePeriod, proposal.DateType);
        }
    }

    public sealed class TravelEstimateInfoStrategy : EstimateBaseInfo<TravelEstimate>, ISpreadCalculationInfoStrategy
    {
        public TravelEstimateInfoStrategy(IServiceProvider provider, ISpreadContainer container) 
            : base(provider, container)
        {}

        public async Task<SpreadCalculationInfo> GetInfoAsync(bool isEquivalentHeads)
        {
            var task = await GetTask(Estimate.Task);
            var proposal = await GetProposal(task.Proposal);
            var estimatePeriod = GetEstimatePeriod(proposal, task, Estimate.Duration);

            // Travel estimates always get precision 0, whatever the proposal's general info says.
            return new SpreadCalculationInfo(new ProposalResourceDecimalPrecision(0), Estimate, task.Duration.Offset.Value, proposal.Timescale, estimatePeriod, proposal.DateType);
        }
    }

    public static class SpreadCalculationInfoStrategies
    {
        /// <summary>
        /// Resource and Travel are the only supported estimate types; any other value throws before
        /// any lookup.
        /// </summary>
        public static ISpreadCalculationInfoStrategy Create(IServiceProvider provider, ISpreadContainer container)
        {
            return container.EstimateType switch
            {
                EstimateType.Resource => new ResourceEstimateInfoStrategy(provider, container),
                EstimateType.Travel => new TravelEstimateInfoStrategy(provider, container),
                _ => throw new InvalidOperationException("Invalid syncronization type option."),
            };
        }
    }
}
