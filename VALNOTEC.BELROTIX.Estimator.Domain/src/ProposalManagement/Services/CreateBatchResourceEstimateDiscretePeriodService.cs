/*
 * Creates resource estimates in bulk for one proposal, each with values set at discrete periods
 * instead of a spread curve. CreateBatchAsync pulls its repositories from the injected provider
 * and loads the proposal. Only when the proposal has tags does it also load the proposal's
 * taggable components and the user's tags. Each input is resolved to a task and alias by name,
 * access-checked through HasAccess, built with per-period values, checked for duplicates and
 * saved. A failing input is recorded without stopping the rest.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateBatchResourceEstimateDiscretePeriodService : ICreateBatchResourceEstimateDiscretePeriodService
    {
        private readonly IServiceProvider provider;

        public CreateBatchResourceEstimateDiscretePeriodService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// A null argument, a missing proposal or a proposal without a period throws for the whole
        /// batch. A problem with one estimate only moves that estimate into the failed list.
        /// </summary>
        public async Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchResourceEstimateDiscretePeriodData[] estimates, EntityId proposalId, EntityId userId)
        {
            if (estimates == null)
                throw new ArgumentNullException(nameof(estimates));

            if (proposalId == null)
                throw new ArgumentNullException(nameof(proposalId));

            var taskRepository = provider.GetService<ITaskRepository>();
            var verificationService = provider.GetService<IVerifyResourceEstimateService>();
            var proposalRepostory = provider.GetService<IProposalRepository>();
            var estimateRepository = provider.GetService<IResourceEstimateRepository>();
            var aliasRepository = provider.GetService<IResourceAliasRepository>();

            var taggableComponentRepository = provider.GetService<ITaggableComponentRepository>();
            var taggableUserRepository = provider.GetService<ITaggableUserRepository>();

            var proposal = await proposalRepostory.FindByAsync(proposalId);
            if (proposal == null)
                throw new ProposalNotFoundException(proposalId);

            // Spread positions are computed from proposal.Period further down, so a proposal
            // without a period is rejected before any estimate is tried.
            if (proposal.HasPeriod == false)
                throw new ProposalPeriodNotDefinedException(proposal);

            // Tag data is loaded once here and reused for every estimate; when the proposal has no
            // tags, access is not checked at all.
            var hasToValidateTags = await taggableComponentRepository.HasTagsAsync(proposalId);

            var userTags = new List<TagInfo>();
            var taggables = new List<TaggableComponent>();
            if (hasToValidateTags)
            {
                taggables = (await taggableComponentRepository.FindAllByProposalAsync(proposalId)).ToList();
                userTags = (await taggableUserRepository.FindBySourceAsync(userId)).Tags.ToList();
            }

            var converter = new DurationConverterService();

            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();

            foreach (var estimate in estimates)
            {
                try
                {
                    var task = await taskRepository.FindByNameAsync(proposal.Id, estimate.Task);
                    if (task == null)
                        throw new TaskNameNotFoundException(estimate.Task);

                    var resourceAlias = await aliasRepository.FindByNameAsync(task.ProposalBreakdownStructure, estimate.Alias);
                    if (resourceAlias == null)
                        throw new ResourceAliasNameNotFoundException(estimate.Alias);

                    if (hasToValidateTags && !(HasAccess(task.Id, userTags, taggables)))
                        throw new UserHasNoAccessException(ComponentType.Task);

                    // The spread info starts with no curve, no method and a zero amount, sized to
                    // the task's duration; the real values come from SetDiscrete below.
                    var d = new SharedKernel.ValueObjects.Duration(task.Duration.Value, new SharedKernel.ValueObjects.DurationConstraint(task.Duration.Value.Value));
                    var i = SpreadInfo.Factory.Create(CurveInfo.Empty, SpreadMethod.None, 0, d);
                    var timespan = converter.ConvertFrom(task.Duration, proposal.Period);

                    // The input type comes from the rate band if it has a value, otherwise from
                    // the resource, and the requested flag is kept only when that type is "Hours".
                    // For example, a rate band with any other input type forces false even if the
                    // request asked for true.
                    var isEquivalentHeads = (string)(resourceAlias.Identity.RateBand.HasValue ?
                            resourceAlias.Identity.RateBand.InputType : resourceAlias.Identity.Resource.InputType) == "Hours" ?
                            estimate.IsEquivalentHeads : false;


                    var resourceEstimate = ResourceEstimate.Factory.Create(
                        estimate.Id,
                        task.ProposalBreakdownStructure,
                        task.Id,
                        resourceAlias.Id,
                        isEquivalentHeads,
                        i);

                    resourceEstimate.Update(estimate.Fee);

                    for (int j = 0; j < estimate.Spreads.Length; j++)
                    {
                        // Maps the requested period to an index within the task's timespan using
                        // the proposal's timescale and fiscal offset; -1 means the period lies
                        // outside it, which fails this estimate.
                        var position = timespan.GetPosition(estimate.Spreads[j].Period, proposal.Timescale.Unit(), proposal.FiscalOffset);
                        if (position == -1)
                            throw new ResourceEstimatePeriodOutsideOfTaskPeriodException(resourceEstimate, timespan, timespan);

                        resourceEstimate.SetDiscrete(new SpreadValue(position, estimate.Spreads[j].Value));
                    }

                    // Runs after every spread value is set, so the duplicate check sees the
                    // complete estimate before it is saved.
                    var verification = await verificationService.IsDuplicatedAsync(resourceEstimate);
                    if (verification.IsDuplicated)
                        throw new ResourceEstimateDuplicatedException(resourceEstimate, verification);

                    await estimateRepository.CreateAsync(resourceEstimate);
                    success.Add(new DomainSuccessResult(resourceEstimate, null));
                }
                catch (Exception ex)
                {
                    // Estimates saved earlier in the loop stay saved; only the exception message
                    // is kept against the input id.
                    failed.Add(new DomainFailResult(estimate.Id, ex.Message));
                }
            }

            return new BatchDomainResult() { Success = success, Failed = failed };
        }

        /// <summary>
        /// Starts from the component whose Source is the task and follows Container links until it
        /// reaches one that has tags. Access is granted if any of those tags is among the user's. A
        /// task with no component, or a chain that ends without tags, gets no access. For example,
        /// an untagged task inside a container tagged A gives access to a user holding A.
        /// </summary>
        private bool HasAccess(EntityId task, IEnumerable<TagInfo> userTags, IEnumerable<TaggableComponent> taggables)
        {
            var tagsTaggable = taggables.FirstOrDefault(t => t.Source == task);
            while (tagsTaggable != null && !(tagsTaggable.Tags.Any()))
            {                            
                tagsTaggable = taggables.FirstOrDefault(t => t.Id == tagsTaggable.Container);
            }

            return tagsTaggable != null && tagsTaggable.Tags.Intersect(userTags).Any();
        }
    }
}
