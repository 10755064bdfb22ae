/*
 * Creates resource estimates for a proposal from a batch of input rows and reports each row as a
 * success or a failure, without stopping at the first bad row. The proposal, its curve library
 * and, when the proposal has tags, the taggable components and the user's tags are loaded once
 * before the loop. Each row then resolves its task and alias by name, checks tag access, converts
 * its dates to a duration against the task's baseline, builds a spread, and is saved unless a
 * duplicate check flags it. Problems with the arguments or the proposal throw for the whole call
 * instead of being reported per row.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateBatchResourceEstimatePeriodService : ICreateBatchResourceEstimatePeriodService
    {
        private readonly IServiceProvider provider;

        public CreateBatchResourceEstimatePeriodService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<BatchDomainResult> CreateBatchAsync(
            CreateInnerBatchResourceEstimatePeriodData[] estimates,
            EntityId proposalId,
            EntityId userId)
        {
            if (estimates == null)
                throw new ArgumentNullException(nameof(estimates));

            if (proposalId == null)
                throw new ArgumentNullException(nameof(proposalId));


            ITaskRepository taskRepository = provider.GetService<ITaskRepository>();
            IVerifyResourceEstimateService verificationService = provider.GetService<IVerifyResourceEstimateService>();
            IProposalRepository proposalRepository = provider.GetService<IProposalRepository>();
            IResourceEstimateRepository estimateRepository = provider.GetService<IResourceEstimateRepository>();
            IResourceAliasRepository aliasRepository = provider.GetService<IResourceAliasRepository>();
            ITaggableComponentRepository taggableComponentRepository = provider.GetService<ITaggableComponentRepository>();
            ITaggableUserRepository taggableUserRepository = provider.GetService<ITaggableUserRepository>();

            // A missing proposal, an undefined proposal period or a missing curve library throws
            // out of the method, so no row is processed.
            var proposal = await proposalRepository.FindByAsync(proposalId);

            if (proposal == null)
                throw new ProposalNotFoundException(proposalId);

            if (!proposal.HasPeriod)
                throw new ProposalPeriodNotDefinedException(proposal);

            var curveLibrary = await provider.GetService<ICurveLibraryRepository>().FindByProposalAsync(proposal.Id);

            if (curveLibrary == null)
                throw new CurveLibraryDataNotFoundException(proposal.Id);

            // When the proposal has no tags, both lists stay empty and the per-row access check is
            // skipped.
            bool hasToValidateTags = await taggableComponentRepository.HasTagsAsync(proposalId);

            List<TagInfo> userTags = new List<TagInfo>();

            List<TaggableComponent> taggables = new List<TaggableComponent>();

            if (hasToValidateTags)
            {
                taggables = (await taggableComponentRepository.FindAllByProposalAsync(proposalId)).ToList();

                userTags = (await taggableUserRepository.FindBySourceAsync(userId)).Tags.ToList();
            }

            var converter = new DurationConverterService();

            var success = new List<DomainSuccessResult>();

            var failed = new List<DomainFailResult>();

            // Rows are handled in input order. Rows saved before a later row fails stay saved.
            foreach (var estimate in estimates)
            {
                try
                {
                    var task = await taskRepository.FindByNameAsync(
                        proposal.Id, estimate.Task);

                    if (task == null)
                        throw new TaskNameNotFoundException(estimate.Task);

                    var alias = await aliasRepository.FindByNameAsync(
                        task.ProposalBreakdownStructure, estimate.Alias);

                    if (alias == null)
                        throw new ResourceAliasNameNotFoundException(estimate.Alias);

                    if (hasToValidateTags && !HasAccess(task.Id, userTags, taggables))
                        throw new UserHasNoAccessException(ComponentType.Task);

                    // The equivalent-heads flag is kept only when the alias's input type is Hours,
                    // and is forced to false otherwise. The input type comes from the rate band
                    // when it has a value, and from the resource otherwise.
                    bool isEquivalentHeads = (alias.Identity.RateBand.HasValue ? alias.Identity.RateBand.InputType : alias.Identity.Resource.InputType) == nameof(ResourceInputType.Hours) ?
                        estimate.IsEquivalentHeads : false;

                    // The task duration is first expressed in the proposal's period. The row's own
                    // period, built with the proposal's date type, is then converted relative to
                    // that baseline.
                    var baseline = converter.ConvertFrom(task.Duration, proposal.Period);

                    var estimatePeriod = new Period(estimate.StartDate, estimate.EndDate, proposal.DateType);

                    var estimateDuration = converter.ConvertFrom(estimatePeriod, baseline);

                    SpreadInfo spreadInfo;

                    // The Load spread method needs no curve, so the curve library is not looked
                    // up.
                    if (estimate.Method == SpreadMethod.Load)
                        spreadInfo = SpreadInfo.Factory.Create(CurveInfo.Empty, estimate.Method, estimate.Amount, estimateDuration);

                    else
                    {
                        var curveKey = new CurveKey(estimate.Curve, estimate.CurveType);

                        var curveInfo = curveLibrary.GetCurveInfoBy(curveKey);

                        // A missing curve is signalled by the CurveInfo.Empty value rather than by
                        // null.
                        if(curveInfo == CurveInfo.Empty)
                            throw new CurveNotFoundException(curveKey.Name);

                        spreadInfo = SpreadInfo.Factory.Create(curveInfo, estimate.Method, estimate.Amount, estimateDuration);
                    }

                    var resourceEstimate = ResourceEstimate.Factory.Create(
                        estimate.Id, task.ProposalBreakdownStructure, task.Id, alias.Id, isEquivalentHeads, spreadInfo);

                    // The fee is applied before the duplicate check, so the check sees the
                    // complete estimate.
                    resourceEstimate.Update(estimate.Fee);

                    // The check runs before CreateAsync, so a row flagged as duplicated is never
                    // stored.
                    var verification = await verificationService.IsDuplicatedAsync(resourceEstimate);

                    if (verification.IsDuplicated)
                        throw new ResourceEstimateDuplicatedException(resourceEstimate, verification);

                    await estimateRepository.CreateAsync(resourceEstimate);

                    success.Add(new DomainSuccessResult(resourceEstimate));
                }
                catch (Exception ex)
                {
                    // Any exception from a lookup, a check or the save lands here. The row is
                    // recorded by its Id with the exception message, and the loop continues.
                    failed.Add(new DomainFailResult(estimate.Id, ex.Message));
                }
            }

            return new BatchDomainResult()
            {
                Success = success,
                Failed = failed
            };
        }

        /// <summary>
        /// Access is decided by the nearest component with tags, starting at the task and walking
        /// up through Container links while the current component has no tags. For example, a task
        /// with no tags inside a container tagged {A} gives access to a user tagged {A, B}.
        /// </summary>
        private bool HasAccess(EntityId task, IEnumerable<TagInfo> userTags, IEnumerable<TaggableComponent> taggables)
        {
            var tagsTaggable = taggables.FirstOrDefault(t => t.Source == task);

            // A chain of containers that ends without a component with tags gives no access.
            while (tagsTaggable != null && !tagsTaggable.Tags.Any())
                tagsTaggable = taggables.FirstOrDefault(t => t.Id == tagsTaggable.Container);

            // Access needs at least one tag shared by the component and the user, compared with
            // TagInfo equality.
            return tagsTaggable != null && tagsTaggable.Tags.Intersect(userTags).Any();
        }
    }
}
