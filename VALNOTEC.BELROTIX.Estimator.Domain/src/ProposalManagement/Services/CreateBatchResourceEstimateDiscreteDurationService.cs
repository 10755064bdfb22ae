/*
 * Creates a batch of resource estimates for a proposal, where each row names its task and resource
 * alias and places its spreads at discrete positions. The proposal is loaded once, and so are the
 * taggable components and the user's tags when the proposal has tags. Each row is then resolved,
 * checked for access, built with an empty-curve spread over the task duration, range-checked,
 * tested for duplicates and saved. A row that throws is recorded against its id and the loop moves
 * on, so the result splits the rows into successes and failures.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Duration = VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects.Duration;
using DurationValue = VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects.DurationValue;
using DurationOffset = VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects.DurationOffset;
using DurationConstraint = VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects.DurationConstraint;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateBatchResourceEstimateDiscreteDurationService : ICreateBatchResourceEstimateDiscreteDurationService
    {
        private readonly IServiceProvider provider;

        public CreateBatchResourceEstimateDiscreteDurationService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Throws for a null estimates array or proposal id. A missing proposal or a failing tag
        /// lookup escapes as an exception; only failures inside the per-row loop are collected into
        /// the result.
        /// </summary>
        public async Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchResourceEstimateDiscreteDurationData[] estimates, EntityId proposalId, EntityId userId)
        {
            if (estimates == null) { throw new ArgumentNullException(nameof(estimates)); }
            if (proposalId == null) { throw new ArgumentNullException(nameof(proposalId)); }

            var taskRepository = provider.GetService<ITaskRepository>();
            var verificationService = provider.GetService<IVerifyResourceEstimateService>();
            var proposalRepository = provider.GetService<IProposalRepository>();
            var estimateRepository = provider.GetService<IResourceEstimateRepository>();
            var aliasRepository = provider.GetService<IResourceAliasRepository>();
            var taggableComponentRepository = provider.GetService<ITaggableComponentRepository>();
            var taggableUserRepository = provider.GetService<ITaggableUserRepository>();

            var proposal = await proposalRepository.FindByAsync(proposalId);
            if (proposal == null) { throw new ProposalNotFoundException(proposalId); }

            // When the proposal has no tags, both lists stay empty and no row is access-checked.
            var hasToValidateTags = await taggableComponentRepository.HasTagsAsync(proposalId);
            var userTags = new List<TagInfo>();
            var taggables = new List<TaggableComponent>();
            if (hasToValidateTags)
            {
                taggables = (await taggableComponentRepository.FindAllByProposalAsync(proposalId)).ToList();
                userTags = (await taggableUserRepository.FindBySourceAsync(userId)).Tags.ToList();
            }

            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();
            foreach (var estimate in estimates)
            {
                try
                {
                    var task = await taskRepository.FindByNameAsync(proposal.Id, estimate.Task, null);
                    if (task == null) { throw new TaskNameNotFoundException(estimate.Task); }

                    // The alias is looked up in the breakdown structure of the task just found, so
                    // the task lookup has to succeed first.
                    var alias = await aliasRepository.FindByNameAsync(task.ProposalBreakdownStructure, estimate.Alias);
                    if (alias == null) { throw new ResourceAliasNameNotFoundException(estimate.Alias); }

                    if (hasToValidateTags && !HasAccess(task.Id, userTags, taggables))
                    {
                        throw new UserHasNoAccessException(ComponentType.Task);
                    }

                    // The constraint is set equal to the task's duration value, and this duration
                    // becomes the spread's parameters.
                    var duration = new Duration(task.Duration.Value, new DurationConstraint(task.Duration.Value.Value));

                    var curve = CurveInfo.Empty;
                    var method = SpreadMethod.None;
                    var value = 0d;
                    var parameters = duration;
                    // The spread has an empty curve, no method and a zero value, so only its
                    // duration parameters carry anything.
                    var spread = SpreadInfo.Factory.Create(curve, method, value, parameters);
                    // The input type comes from the rate band when the alias has one, otherwise
                    // from the resource. The equivalent-heads flag is kept only when that type is
                    // "Hours" and is false otherwise.
                    var ish = alias.Identity.RateBand.HasValue ? alias.Identity.RateBand.InputType == "Hours" ? estimate.IsEquivalentHeads : false : alias.Identity.Resource.InputType == "Hours" ? estimate.IsEquivalentHeads : false;
                    var resourceEstimate = ResourceEstimate.Factory.Create(estimate.Id, task.ProposalBreakdownStructure, task.Id, alias.Id, ish, spread, estimate.Spreads);
                    resourceEstimate.Update(estimate.Fee);
                    // This check needs the built estimate for its exception. It runs before the
                    // duplicate check and the save, so a row with an out-of-range spread is never
                    // stored.
                    ValidateSpreads(estimate.Spreads, task, resourceEstimate, proposal.Timescale);

                    var verification = await verificationService.IsDuplicatedAsync(resourceEstimate);
                    if (verification.IsDuplicated)
                    {
                        throw new ResourceEstimateDuplicatedException(resourceEstimate, verification);
                    }

                    // Each row is saved as soon as it passes, and a later row's failure does not
                    // remove rows already saved by this loop.
                    await estimateRepository.CreateAsync(resourceEstimate);
                    success.Add(new DomainSuccessResult(resourceEstimate));
                }
                catch (Exception ex)
                {
                    failed.Add(new DomainFailResult(estimate.Id, ex.Message));
                }
            }

            return new BatchDomainResult
            {
                Success = success,
                Failed = failed
            };
        }

        private void ValidateSpreads(SpreadValue[] spreads, Model.Task task, ResourceEstimate resourceEstimate, Timescale timescale)
        {
            // Month branch: only the upper bound is checked and the task offset is not applied.
            // With a duration value of 6, positions 0 to 5 pass and 6 throws.
            if (timescale == Timescale.Month)
            {
                for (var i = 0; i < spreads.Length; i++)
                {
                    if (spreads[i].Position >= task.Duration.Value.Value)
                    {
                        throw new ResourceEstimateDurationOutsideOfTaskDurationException(resourceEstimate, task.Duration.Value, task.Duration.Offset, task.Duration.Constraint);
                    }
                }
            }
            else
            {
                // Otherwise the value and the constraint are divided by 12 and rounded up, and the
                // offset is divided by 12 and rounded down. For example, value 13 and offset 14
                // become value 2 and offset 1.
                var value = new DurationValue((int)Math.Floor(task.Duration.Value.Value / 12d) + (task.Duration.Value.Value % 12 > 0 ? 1 : 0));
                var offset = new DurationOffset((int)Math.Floor(task.Duration.Offset.Value / 12d));
                var constraint = new DurationConstraint((int)Math.Floor(task.Duration.Constraint.Value / 12d) + (task.Duration.Constraint.Value % 12 > 0 ? 1 : 0));
                var duration = new Duration(value, offset, constraint);
                for (var i = 0; i < spreads.Length; i++)
                {
                    // Positions must lie in [offset, offset + value). With offset 1 and value 2,
                    // positions 1 and 2 pass while 0 and 3 throw.
                    if (spreads[i].Position >= (duration.Value.Value + (int)duration.Offset) ||
                        spreads[i].Position < (int)duration.Offset)
                    {
                        throw new ResourceEstimateDurationOutsideOfTaskDurationException(resourceEstimate, duration.Value, duration.Offset, duration.Constraint);
                    }
                }
            }
        }

        /// <summary>
        /// Starts at the component whose source is the task and walks up through containers until
        /// one has tags. Access is granted if any of those tags is among the user's tags.
        /// </summary>
        private bool HasAccess(EntityId task, IEnumerable<TagInfo> userTags, IEnumerable<TaggableComponent> taggables)
        {
            var tagsTaggable = taggables.FirstOrDefault(t => t.Source == task);
            // A task without a taggable component, or with no ancestor carrying tags, gives no
            // access.
            while (tagsTaggable != null && !tagsTaggable.Tags.Any())
            {
                tagsTaggable = taggables.FirstOrDefault(t => t.Id == tagsTaggable.Container);
            }

            // Only the nearest tagged ancestor counts; tags further up are never consulted.
            return tagsTaggable != null && tagsTaggable.Tags.Intersect(userTags).Any();
        }
    }
}
