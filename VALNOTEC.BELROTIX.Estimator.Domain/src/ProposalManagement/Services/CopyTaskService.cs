/*
 * Copies a task into a target breakdown structure, together with its BOE, SOW, their attachments
 * and, optionally, its resource and travel estimates. CopyAsync checks the arguments, the
 * cross-proposal rules, name uniqueness and tag rules before anything is written. It then builds
 * and saves the new task and hands each dependent item to its own copy service, resolved from the
 * service provider when needed. Estimates are re-pointed to the target structure's aliases and
 * travels: ids are kept within the same structure, otherwise a match by name and identity is
 * sought, and estimates without a match are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CopyTaskService : ICopyTaskService
    {
        /// <summary>
        /// Every repository, cache and copy service is resolved from this provider at the point of
        /// use, not injected into the constructor.
        /// </summary>
        private readonly IServiceProvider provider;

        public CopyTaskService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }


        /// <summary>
        /// Validation runs in order, and the first failure throws before anything is saved; after
        /// that, the task and its parts are created one after another with no rollback here, so a
        /// failure midway leaves the earlier records in place.
        /// </summary>
        public async Task<Task> CopyAsync(
             Task sourceTask,
             ProposalBreakdownStructure targetPBS,
             Proposal targetProposal,
             EntityId targetId,
             StandardName targetName,
             string description,
             IEnumerable<TaskCustomFieldValue> customTaskFieldValues,
             bool copyEstimates = true)
        {
            if (sourceTask == null)
            {
                throw new ArgumentNullException(nameof(sourceTask));
            }

            if (targetPBS == null)
            {
                throw new ArgumentNullException(nameof(targetPBS));
            }

            if (targetProposal == null)
            {
                throw new ArgumentNullException(nameof(targetProposal));
            }

            if(targetName == null)
            {
                throw new ArgumentNullException(nameof(targetName));
            }

            // The target breakdown structure must belong to the target proposal, because the new
            // task's proposal is taken from targetPBS.Proposal further down.
            if (targetPBS.Proposal != targetProposal.Id)
            {
                throw new ProposalMismatchException(targetPBS.Proposal, targetProposal.Id);
            }

            var taskRepository = this.provider.GetService<ITaskRepository>();

            // Name uniqueness is checked within the target proposal, so copying inside the same
            // proposal still needs a new name.
            if (await taskRepository.ExistsAsync(targetPBS.Proposal, targetName))
            {
                throw new DuplicatedTaskException(targetName);
            }

            // These two checks apply only when the task moves to another proposal.
            if (sourceTask.Proposal != targetPBS.Proposal)
            {
                // Custom field values must be supplied when the source task carries any values,
                // since the source's fields need not exist in another proposal; if the source has
                // none, null is accepted.
                if (sourceTask.GetValues().Any() && customTaskFieldValues == null)
                {
                    throw new ArgumentNullException(nameof(customTaskFieldValues));
                }

                // The task's offset plus its duration must fit in the target proposal, e.g. offset
                // 3 and value 10 give 13, which throws if the proposal duration is 12 but passes
                // at 13.
                if ((int)sourceTask.Duration.Offset + (int)sourceTask.Duration.Value > (int)targetProposal.Duration)
                {
                    throw new TaskDurationOutsideOfProposalDurationException(
                        proposal: targetProposal,
                        offset: sourceTask.Duration.Offset,
                        value: sourceTask.Duration.Value);
                }
            }

            // Tag rules are checked only when the breakdown structure changes; see
            // EnsureCanCopyTaskTagsAsync.
            await EnsureCanCopyTaskTagsAsync(sourceTask, targetPBS);

            var targetTask = Task.Factory.CopyFrom(
                source: sourceTask,
                id: targetId,
                proposal: targetPBS.Proposal,
                pbs: targetPBS.Id,
                name: targetName,
                values: customTaskFieldValues);
            // The description is applied after the factory copy, as CopyFrom takes no description
            // argument.
            targetTask.Update(description);

            // The task is stored before its dependent items, which are all keyed by targetTask.Id.
            await taskRepository.CreateAsync(targetTask);
            await CopyTaskBOE(source: sourceTask, target: targetTask);
            await CopyTaskSOW(source: sourceTask, target: targetTask);
            await CopyTaskBOEAttachments(source: sourceTask, target: targetTask);
            await CopyTaskSOWAttachments(source: sourceTask, target: targetTask);

            if (copyEstimates)
            {
                await CopyEstimates(sourceTask: sourceTask, targetPBS: targetPBS, targetTask: targetTask);
            }

            return targetTask;
        }

        private async System.Threading.Tasks.Task CopyTaskBOE(Task source, Task target)
        {
            var copyTaskBOEService = this.provider.GetService<ICopyTaskBOEService>();
            var repository = this.provider.GetService<ITaskBOERepository>();
            var taskBOE = await repository.FindByTaskAsync(source.Id);

            await copyTaskBOEService.CopyAsync(taskBOE, target.Id);
        }

        private async System.Threading.Tasks.Task CopyTaskSOW(Task source, Task target)
        {
            var copyTaskSOWService = this.provider.GetService<ICopyTaskSOWService>();
            var repository = this.provider.GetService<ITaskSOWRepository>();
            var taskSOW = await repository.FindByTaskAsync(source.Id);

            await copyTaskSOWService.CopyAsync(taskSOW, target.Id);
        }

        private async System.Threading.Tasks.Task CopyTaskBOEAttachments(Task source, Task target)
        {
            var copyAttachmentService = this.provider.GetService<ICopyTaskBOEAttachmentService>();
            var repository = this.provider.GetService<ITaskBOEAttachmentRepository>();
            var attachments = await repository.FindByTaskAsync(source.Id);

            foreach (var attachment in attachments)
            {
                await copyAttachmentService.CopyAsync(attachment, target.Id);
            }
        }

        private async System.Threading.Tasks.Task CopyTaskSOWAttachments(Task source, Task target)
        {
            var copyAttachmentService = this.provider.GetService<ICopyTaskSOWAttachmentService>();
            var repository = this.provider.GetService<ITaskSOWAttachmentRepository>();
            var attachments = await repository.FindByTaskAsync(source.Id);

            foreach (var attachment in attachments)
            {
                await copyAttachmentService.CopyAsync(attachment, target.Id);
            }
        }

        /// <summary>
        /// Copies resource estimates first and travel estimates second, each keyed to the new task
        /// with fresh ids, copying the source spread and, for travel, the expenses.
        /// </summary>
        private async System.Threading.Tasks.Task CopyEstimates(Task sourceTask, ProposalBreakdownStructure targetPBS, Task targetTask)
        {
            var aliasRepository = this.provider.GetService<IResourceAliasRepository>();
            var estimateRepository = this.provider.GetService<IResourceEstimateRepository>();
            var aliasCache = this.provider.GetService<IResourceAliasCache>();

            var estimates = await estimateRepository.FindByTaskAsync(sourceTask.Id);

            if (estimates.Any())
            {
                // The target structure's aliases are loaded only once per call and only when the
                // structure changes; in the same structure it stays null and the source alias ids
                // are reused.
                var targetPBSAlias = sourceTask.ProposalBreakdownStructure != targetPBS.Id
                    ? await aliasRepository.FindByPBSAsync(targetPBS.Id, aliasCache)
                    : null;

                foreach (var estimate in estimates)
                {
                    var aliasId = await GetTargetResourceAliasId(
                        sourceTask: sourceTask,
                        targetPBS: targetPBS,
                        estimate: estimate,
                        targetPBSAlias: targetPBSAlias,
                        aliasRepository: aliasRepository);

                    // Estimates whose alias has no counterpart in the target structure are
                    // skipped, not copied.
                    if (aliasId == null)
                    {
                        continue;
                    }

                    var targetEstimate = ResourceEstimate.Factory.CopyFrom(
                        source: estimate,
                        id: EntityId.NextId(),
                        targetSpread: (SpreadInfo)estimate.Info,
                        alias: aliasId,
                        task: targetTask.Id);
                    await estimateRepository.CreateAsync(targetEstimate);
                }
            }

            var travelRepository = this.provider.GetService<ITravelRepository>();
            var travelEstimateRepository = this.provider.GetService<ITravelEstimateRepository>();

            var travelEstimates = await travelEstimateRepository.FindByTaskAsync(sourceTask.Id);

            if (travelEstimates.Any())
            {
                // Same approach as for aliases: the travels are loaded only when the structure
                // differs.
                var targetPBSTravels = sourceTask.ProposalBreakdownStructure != targetPBS.Id
                    ? await travelRepository.FindByPBSAsync(targetPBS.Id)
                    : null;

                foreach (var estimate in travelEstimates)
                {
                    var travelId = await GetTargetTravelId(
                        sourceTask: sourceTask,
                        targetPBS: targetPBS,
                        estimate: estimate,
                        targetPBSTravels: targetPBSTravels,
                        travelRepository: travelRepository);

                    if (travelId == null)
                    {
                        continue;
                    }

                    var targetEstimate = TravelEstimate.Factory.CopyFrom(
                        source: estimate,
                        id: EntityId.NextId(),
                        targetSpread: (SpreadInfo)estimate.Info,
                        targetExpenses: estimate.Expenses,
                        targetTravel: travelId,
                        targetTask: targetTask.Id,
                        targetPBS: targetPBS.Id);
                    await travelEstimateRepository.CreateAsync(targetEstimate);
                }
            }
        }

        /// <summary>
        /// Within the same breakdown structure the estimate keeps its alias. Otherwise the target
        /// alias must match the source alias's name, ignoring case, and also satisfy
        /// HasEqualIdentity. Null means no match.
        /// </summary>
        private async Task<EntityId> GetTargetResourceAliasId(
            Task sourceTask,
            ProposalBreakdownStructure targetPBS,
            ResourceEstimate estimate,
            IEnumerable<ResourceAlias> targetPBSAlias,
            IResourceAliasRepository aliasRepository)
        {
            if (sourceTask.ProposalBreakdownStructure == targetPBS.Id)
            {
                return estimate.Alias;
            }

            // Reached only when the structures differ; a null list from the repository makes every
            // estimate unmatched.
            if (targetPBSAlias == null)
            {
                return null;
            }

            // The source alias is fetched by id for each estimate, to compare its name against the
            // preloaded target aliases.
            var sourceAlias = await aliasRepository.FindByAsync(estimate.Alias);
            var targetAlias = targetPBSAlias.FirstOrDefault(a =>
                a.Name.Value.Equals(sourceAlias.Name.Value, StringComparison.OrdinalIgnoreCase)
                && a.HasEqualIdentity(sourceAlias));

            return targetAlias?.Id;
        }

        /// <summary>
        /// Mirrors GetTargetResourceAliasId for travel: same structure keeps the travel id,
        /// otherwise the first target travel with the same name, ignoring case, and equal identity
        /// is used, or null.
        /// </summary>
        private async Task<EntityId> GetTargetTravelId(
            Task sourceTask,
            ProposalBreakdownStructure targetPBS,
            TravelEstimate estimate,
            IEnumerable<Travel> targetPBSTravels,
            ITravelRepository travelRepository)
        {
            if (sourceTask.ProposalBreakdownStructure == targetPBS.Id)
            {
                return estimate.Travel;
            }

            if (targetPBSTravels == null)
            {
                return null;
            }

            var sourceTravel = await travelRepository.FindByAsync(estimate.Travel);
            var targetTravel = targetPBSTravels.FirstOrDefault(a =>
                a.Name.Value.Equals(sourceTravel.Name.Value, StringComparison.OrdinalIgnoreCase)
                && a.HasEqualIdentity(sourceTravel));

            return targetTravel?.Id;
        }


        /// <summary>
        /// Throws CopyNotSupportedByTagsException when the tag rules reject moving this single task
        /// into the target structure; no check happens within the same structure.
        /// </summary>
        private async System.Threading.Tasks.Task EnsureCanCopyTaskTagsAsync(Task task, ProposalBreakdownStructure target)
        {
            if (task.ProposalBreakdownStructure == target.Id)
            {
                return;
            }

            // The move-verification service is reused for copying by passing a one-element array.
            var taskCopyRule = this.provider.GetService<AccessTags.Services.IVerifyCanMoveAllTasksService>();
            var result = await taskCopyRule.VerifyAsync(new[] { task }, target);

            if (result.Failed)
            {
                throw new AccessTags.Model.CopyNotSupportedByTagsException();
            }
        }
    }
}
