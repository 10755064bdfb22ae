/*
 * Creates a batch of resource estimates for one proposal from duration-and-offset input and
 * reports each item as a success or a failure. CreateBatchAsync first loads the proposal, its
 * curve library and, if the proposal has tags, the proposal's taggable components and the user's
 * tags; an error at this stage ends the whole call. Each estimate is then resolved to its task and
 * resource alias, checked, built and saved on its own. An error in one item is recorded and does
 * not stop the rest. HasAccess supplies the tag check by walking up the component containers.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;

using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services 
{
    public sealed class CreateBatchResourceEstimateDurationService : ICreateBatchResourceEstimateDurationService
    {
        readonly IServiceProvider provider;
        public CreateBatchResourceEstimateDurationService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }
        /// <summary>
        /// Argument, proposal and curve-library errors are thrown to the caller, while per-item
        /// errors become Failed entries holding the exception message. Items are handled in array
        /// order, and each one is saved before the next begins, so an item that fails later does
        /// not undo items already saved. userId is not null-checked here.
        /// </summary>
        public async Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchResourceEstimateDurationData[] estimates, EntityId proposalId, EntityId userId)
        {
            if (estimates == null)
            {
                throw new ArgumentNullException(nameof(estimates));
            }
            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }

            // Collaborators are fetched from the provider on every call rather than held as
            // fields.
            var taskRepository = provider.GetService<ITaskRepository>();
            var verificationService = provider.GetService<IVerifyResourceEstimateService>();
            var proposalRepository = provider.GetService<IProposalRepository>();
            var estimateRepository = provider.GetService<IResourceEstimateRepository>();
            var aliasRepository = provider.GetService<IResourceAliasRepository>();
            var taggableComponentRepository = provider.GetService<AccessTags.Model.ITaggableComponentRepository>();
            var taggableUserRepository = provider.GetService<AccessTags.Model.ITaggableUserRepository>();

            var proposal = await proposalRepository.FindByAsync(proposalId);
            if (proposal == null)
            {
                throw new ProposalNotFoundException(proposalId);
            }
            var curveLibraryRepository = provider.GetService<ICurveLibraryRepository>();
            var curveLibrary = await curveLibraryRepository.FindByProposalAsync(proposal.Id);
            if (curveLibrary == null)
            {
                throw new CurveLibraryDataNotFoundException(proposal.Id);
            }

            // When the proposal has no tags, both lists stay empty and the per-item access check
            // is skipped through the same flag.
            bool hasToValidateTags = await taggableComponentRepository.HasTagsAsync(proposalId);
            var userTags = new List<TagInfo>();
            var taggables = new List<TaggableComponent>();
            if(hasToValidateTags)
            {
                taggables = (await taggableComponentRepository.FindAllByProposalAsync(proposalId)).ToList();
                userTags = (await taggableUserRepository.FindBySourceAsync(userId)).Tags.ToList();
            }

            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();
            // The catch takes in every exception type, so a repository error in one item is
            // reported like a validation failure.
            foreach (var estimate in estimates)
            {
                try
                {
                    var task = await taskRepository.FindByNameAsync(proposal.Id, estimate.Task);
                    if (task == null)
                    {
                        throw new TaskNameNotFoundException((string)estimate.Task);
                    }

                    var resourceAlias = await aliasRepository.FindByNameAsync(task.ProposalBreakdownStructure, estimate.Alias);
                    if (resourceAlias == null)
                    {
                        throw new ResourceAliasNameNotFoundException((string)estimate.Alias);
                    }

                    if (hasToValidateTags && !HasAccess(task.Id, userTags, taggables))
                    {
                        throw new AccessTags.Model.UserHasNoAccessException(ComponentType.Task);
                    }

                    // The input type comes from the rate band when one is set and otherwise from
                    // the resource. Only "Hours" allows equivalent heads, so a non-hour resource
                    // always saves IsEquivalentHeads as false.
                    var isResourceInHours = (string)(resourceAlias.Identity.RateBand.HasValue ? resourceAlias.Identity.RateBand.InputType : resourceAlias.Identity.Resource.InputType) == "Hours";
                    bool isEquivalentHeads = isResourceInHours ? estimate.IsEquivalentHeads : false;

                    // The spread covers the full task duration and is constrained to that same
                    // value.
                    var duration = new SharedKernel.ValueObjects.Duration(task.Duration.Value, new SharedKernel.ValueObjects.DurationConstraint(task.Duration.Value.Value));
                    SpreadInfo spreadInfo;
                    // A loading spread needs no curve, so Curve and CurveType are ignored and the
                    // library is not searched.
                    if (estimate.Method == SpreadMethod.Load)
                    {
                        spreadInfo = SpreadInfo.Factory.Create(CurveInfo.Empty, estimate.Method, estimate.Amount, duration);
                    }
                    else
                    {
                        var curveKey = new CurveKey((StandardName)estimate.Curve, estimate.CurveType);
                        var curveInfo = curveLibrary.GetCurveInfoBy(curveKey);
                        if (!curveInfo.HasValue)
                        {
                            throw new CurveNotFoundException(curveKey.Name);
                        }
                        spreadInfo = SpreadInfo.Factory.Create(curveInfo, estimate.Method, estimate.Amount, duration);
                    }

                    var resourceEstimate = ResourceEstimate.Factory.Create(
                        estimate.Id,
                        task.ProposalBreakdownStructure,
                        task.Id,
                        resourceAlias.Id,
                        isEquivalentHeads,
                        spreadInfo);

                    // The duration plus the offset must fit within the task. With a 10-unit task,
                    // duration 6 and offset 4 give 10 and pass, but offset 5 gives 11 and fails.
                    if(estimate.Duration.Value + estimate.Offset.Value > task.Duration.Value.Value)
                    {
                        throw new ResourceEstimateDurationOutsideOfTaskDurationException(
                            resourceEstimate, estimate.Duration, estimate.Offset, new DurationConstraint(task.Duration.Value.Value)
                        );
                    }
                    // Duration, offset and fee are applied before the duplicate check, so the
                    // verification sees the values that will be saved.
                    resourceEstimate.Update(estimate.Duration, estimate.Offset);
                    resourceEstimate.Update(estimate.Fee);

                    var verification = await verificationService.IsDuplicatedAsync(resourceEstimate);
                    if (verification.IsDuplicated)
                    {
                        throw new ResourceEstimateDuplicatedException(resourceEstimate, verification);
                    }

                    await estimateRepository.CreateAsync(resourceEstimate);
                    success.Add(new DomainSuccessResult(resourceEstimate));
                }
                catch (Exception e)
                {
                    failed.Add(new DomainFailResult(estimate.Id, e.Message));
                }
            }

            return new BatchDomainResult()
            {
                Success = success,
                Failed = failed
            };
        }

        /// <summary>
        /// Finds the task's taggable component and, while it has no tags, moves to its Container
        /// until it reaches a tagged component. Access is granted only if that component shares at
        /// least one tag with the user. If the task has no taggable entry, or the chain ends with
        /// no tags, the result is false.
        /// </summary>
        private bool HasAccess(EntityId task, IEnumerable<TagInfo> userTags, IEnumerable<TaggableComponent> taggables)
        {
            var tagsTaggable = taggables.FirstOrDefault(t => t.Source == task);
            while (tagsTaggable != null && !tagsTaggable.Tags.Any())
            {
                tagsTaggable = taggables.FirstOrDefault(t => t.Id == tagsTaggable.Container);
            }
            return tagsTaggable != null && tagsTaggable.Tags.Intersect(userTags).Any();
        }
    }
}
