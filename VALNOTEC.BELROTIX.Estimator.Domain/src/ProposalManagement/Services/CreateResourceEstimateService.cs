/*
 * Builds a new, duplicate-checked ResourceEstimate that links one proposal breakdown structure
 * (PBS), task and resource alias. It can do this in three ways: spread an amount over the task
 * duration with the proposal's system "EVEN" curve, place one value at the position of a calendar
 * date, or place one value at a given position. Each overload rejects a null argument and calls
 * Validate so that mismatched inputs fail before any lookup. It then reads the alias to set the
 * equivalent-heads flag, builds the estimate with a new id, and throws
 * ResourceEstimateDuplicatedException if the verification service reports a duplicate.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using System;
using System.Threading.Tasks;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Repositories and the verification service are fetched from the provider inside each call
    /// rather than held as fields, so every call uses whatever the provider returns at that moment.
    /// </summary>
    public sealed class CreateResourceEstimateService : ICreateResourceEstimateService
    {
        private readonly IServiceProvider provider;

        public CreateResourceEstimateService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }
       
        /// <summary>
        /// Spreads amount across the whole task duration using the proposal's system "EVEN" curve
        /// and SpreadMethod.Even, and gives the estimate no single spread value.
        /// </summary>
        public async Task<ResourceEstimate> CreateAsync(ResourceEstimateAggregateInfo aggregateInfo, double amount)
        {
            if (aggregateInfo == null)
            {
                throw new ArgumentNullException(nameof(aggregateInfo));
            }

            Validate(aggregateInfo);

            var verificationService = provider.GetService<IVerifyResourceEstimateService>();
            // GetCurveAsync throws CurveLibraryDataNotFoundException when the task's proposal has
            // no curve library, so this overload needs one while the other two do not.
            var curve = await GetCurveAsync(aggregateInfo.Task.Proposal,
                new CurveKey("EVEN", CurveType.System));

            // The spread's duration reuses the task's duration value, with a constraint built from
            // that value's inner value.
            var spread = SpreadInfo.Factory.Create(curve, SpreadMethod.Even, amount,
                new Duration(aggregateInfo.Task.Duration.Value,
                new DurationConstraint(aggregateInfo.Task.Duration.Value.Value)));

            var resourceAlias = await provider.GetService<IResourceAliasRepository>().FindByAsync(aggregateInfo.Alias.Id);

            // The input type comes from the alias's rate band when it has a value, otherwise from
            // its resource. IsEquivalentHeads is passed through only when that type, as a string,
            // is "Hours"; any other type forces false. Example: rate band input "Hours" with
            // IsEquivalentHeads true gives true, while a different input type with
            // IsEquivalentHeads true gives false.
            var typeHasExcludedRateBandInput = (string)(resourceAlias.Identity.RateBand.HasValue switch
                {
                    true => resourceAlias.Identity.RateBand.InputType,
                    false => resourceAlias.Identity.Resource.InputType
                }) == "Hours" ? aggregateInfo.IsEquivalentHeads : false;

            // The final null means no single spread value; the even spread alone carries the
            // amount.
            var resourceEstimate = ResourceEstimate.Factory.Create(EntityId.NextId(), aggregateInfo.PBS.Id, aggregateInfo.Task.Id, aggregateInfo.Alias.Id, typeHasExcludedRateBandInput, spread, null);

            // The check runs on the fully built estimate, including its new id, and the exception
            // carries both the estimate and the verification result.
            var verification = await verificationService.IsDuplicatedAsync(resourceEstimate);

            if (verification.IsDuplicated)
            {
                throw new ResourceEstimateDuplicatedException(resourceEstimate, verification);
            }

            return resourceEstimate;
        }

        /// <summary>
        /// Places value at the spread position that matches a calendar date, so the proposal must
        /// exist and must have a period.
        /// </summary>
        public async Task<ResourceEstimate> CreateAsync(ResourceEstimateAggregateInfo aggregateInfo, DateTime period, double value)
        {
            if (aggregateInfo == null)
            {
                throw new ArgumentNullException(nameof(aggregateInfo));
            }

            Validate(aggregateInfo);

            var verificationService = provider.GetService<IVerifyResourceEstimateService>();
            var taskDuration = new Duration(aggregateInfo.Task.Duration.Value,
                new DurationConstraint(aggregateInfo.Task.Duration.Value.Value));
            
            // GetProposalAsync throws ProposalNotFoundException when the task's proposal is
            // missing.
            var proposal = await GetProposalAsync(aggregateInfo.Task.Proposal);

            // Without a proposal period the date cannot be mapped to a position, so this overload
            // throws instead of guessing.
            if (!proposal.HasPeriod)
            {
                throw new ProposalPeriodNotDefinedException(proposal);
            }

            var resourceAlias = await provider.GetService<IResourceAliasRepository>().FindByAsync(aggregateInfo.Alias.Id);
            
            var typeHasExcludedRateBandInput = (string)(resourceAlias.Identity.RateBand.HasValue switch
            {
                true => resourceAlias.Identity.RateBand.InputType,
                false => resourceAlias.Identity.Resource.InputType
            }) == "Hours" ? aggregateInfo.IsEquivalentHeads : false;
            
            var positionConverter = new DurationConverterService();
            // The task duration is first turned into a period inside the proposal period. The date
            // is then located within it using the unit of the proposal's timescale and its fiscal
            // offset.
            var position = positionConverter.ConvertFrom(aggregateInfo.Task.Duration, proposal.Period)
                .GetPosition(period, proposal.Timescale.Unit(), proposal.FiscalOffset);

            // An empty curve, SpreadMethod.None and a zero amount leave the spread with nothing to
            // distribute, so the SpreadValue alone holds the data.
            var spread = SpreadInfo.Factory.Create(CurveInfo.Empty, SpreadMethod.None, 0d, taskDuration);
            var resourceEstimate = ResourceEstimate.Factory.Create(EntityId.NextId(), aggregateInfo.PBS.Id, aggregateInfo.Task.Id, aggregateInfo.Alias.Id, typeHasExcludedRateBandInput, spread,
                new SpreadValue(position, value));
            
            var verification = await verificationService.IsDuplicatedAsync(resourceEstimate);

            if (verification.IsDuplicated)
            {
                throw new ResourceEstimateDuplicatedException(resourceEstimate, verification);
            }

            return resourceEstimate;
        }

        /// <summary>
        /// The caller already knows the position, so neither the proposal nor its period is looked
        /// up; otherwise this follows the date overload.
        /// </summary>
        public async Task<ResourceEstimate> CreateAsync(ResourceEstimateAggregateInfo aggregateInfo, int position, double value)
        {
            if (aggregateInfo == null)
            {
                throw new ArgumentNullException(nameof(aggregateInfo));
            }

            Validate(aggregateInfo);

            var verificationService = provider.GetService<IVerifyResourceEstimateService>();
            var taskDuration = new Duration(aggregateInfo.Task.Duration.Value,
                new DurationConstraint(aggregateInfo.Task.Duration.Value.Value));

            var spread = SpreadInfo.Factory.Create(CurveInfo.Empty, SpreadMethod.None, 0d, taskDuration);

            var resourceAlias = await provider.GetService<IResourceAliasRepository>().FindByAsync(aggregateInfo.Alias.Id);

            var typeHasExcludedRateBandInput = (string)(resourceAlias.Identity.RateBand.HasValue switch
            {
                true => resourceAlias.Identity.RateBand.InputType,
                false => resourceAlias.Identity.Resource.InputType
            }) == "Hours" ? aggregateInfo.IsEquivalentHeads : false;

            var resourceEstimate = ResourceEstimate.Factory.Create(EntityId.NextId(), aggregateInfo.PBS.Id, aggregateInfo.Task.Id, aggregateInfo.Alias.Id, typeHasExcludedRateBandInput, spread, new SpreadValue(position, value));
            var verification = await verificationService.IsDuplicatedAsync(resourceEstimate);

            if (verification.IsDuplicated)
            {
                throw new ResourceEstimateDuplicatedException(resourceEstimate, verification);
            }

            return resourceEstimate;
        }

        /// <summary>
        /// Returns the curve matching key from the proposal's curve library; a missing library
        /// throws.
        /// </summary>
        private async Task<CurveInfo> GetCurveAsync(EntityId proposal, CurveKey key)
        {

            var curveLibrary = await provider.GetService<ICurveLibraryRepository>().FindByProposalAsync(proposal);

            if (curveLibrary == null)
            {
                throw new CurveLibraryDataNotFoundException(proposal);
            }

            return curveLibrary.GetCurveInfoBy(key);
        }
        
        /// <summary>
        /// Loads a proposal by id and turns a null result into ProposalNotFoundException.
        /// </summary>
        private async Task<Proposal> GetProposalAsync(EntityId id)
        {
            var proposal = await provider.GetService<IProposalRepository>().FindByAsync(id);

            if (proposal == null)
            {
                throw new ProposalNotFoundException(id);
            }

            return proposal;
        }

        /// <summary>
        /// The PBS is the reference: the task and the alias must share its proposal and point to
        /// its id. Checks run in order and the first failure throws, so the proposal checks (task,
        /// then alias) come before the PBS checks (alias, then task).
        /// </summary>
        private void Validate(ResourceEstimateAggregateInfo args)
        {
            if (args.PBS.Proposal != args.Task.Proposal)
            {
                throw new ProposalMismatchException(args.PBS.Proposal, args.Task.Proposal);
            }

            if (args.PBS.Proposal != args.Alias.Proposal)
            {
                throw new ProposalMismatchException(args.PBS.Proposal, args.Alias.Proposal);
            }

            if (args.PBS.Id != args.Alias.ProposalBreakdownStructure)
            {
                throw new PBSMismatchException(args.PBS.Id, args.Alias.ProposalBreakdownStructure);
            }

            if (args.PBS.Id != args.Task.ProposalBreakdownStructure)
            {
                throw new PBSMismatchException(args.PBS.Id, args.Task.ProposalBreakdownStructure);
            }
        }

    }
}
