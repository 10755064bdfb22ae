/*
 * Narrows a task selection to the tasks a user may see by comparing the user's tags with tags on
 * the proposal, its breakdown-structure nodes and its tasks. The public method returns early when
 * the proposal requires no tag the user lacks. Otherwise it loads every node component of the
 * proposal with its tasks and tags, and ResolveFilter walks them, using ResolvePBSTags for
 * untagged tasks. Inherited node tags are cached in a dictionary shared across the walk, so later
 * lookups for the same node reuse earlier results.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services
{
    public class GetTaskFilterByUserTagsService : BaseContextProvider, IGetTaskFilterByUserTagsService
    {
        public GetTaskFilterByUserTagsService(EstimatorDatabaseContext context) :
            base(context)
        {
        }

        public async Task<TaskSelectionFilter> GetTaskFilerByUserTagsAsync(Guid proposalId, Guid[] pbsSelection, Guid[] taskSelection, TaggableUser taggableUser)
        {
            var proposalComponent = await Context.ProposalTaggableComponentSet.AsNoTracking()
                .Include(p => p.Tags).SingleOrDefaultAsync(p => p.SourceId == proposalId);
            var userTagIds = taggableUser.Tags.Select(t => t.Tag.Value).ToList();

            // Except leaves the proposal tags the user lacks. When there are none, including when
            // the proposal has no tags, the caller's selections are returned unchanged.
            if (proposalComponent == null || !proposalComponent.Tags.Select(t => t.TagId).Except(userTagIds).Any())
            {
                return new TaskSelectionFilter(taskSelection, pbsSelection);
            }

            var pbsTaggables = await Context.PBSTaggableComponentSet.AsNoTracking()
                .Include(p => p.TaskTaggables).ThenInclude(t => t.Tags)
                .Include(p => p.Tags).Where(p => p.ProposalComponentId == proposalComponent.Id).ToListAsync();

            // Otherwise the filter carries only the resolved task ids. For example, a task tagged
            // T2 is dropped for a user holding only T1.
            return new TaskSelectionFilter(ResolveFilter(proposalComponent, pbsTaggables, pbsSelection, taskSelection, userTagIds).ToArray());
        }

        private IEnumerable<Guid> ResolveFilter(ProposalTaggableComponentData proposalTaggable, IEnumerable<PBSTaggableComponentData> pbsTaggables, IEnumerable<Guid> pbsSelection, IEnumerable<Guid> taskSelection, IEnumerable<Guid> userTags)
        {
            if (pbsSelection == null)
            {
                pbsSelection = new Guid[] {};
            }

            if (taskSelection == null)
            {
                taskSelection = new Guid[] {};
            }

            // A null or empty selection places no limit, while a non-empty one keeps only the
            // listed node or task source ids.
            var pbsCount = pbsSelection.Count() > 0;
            var taskCount = taskSelection.Count() > 0;

            var result = new List<Guid>();
            var pbsTags = new Dictionary<Guid, IEnumerable<Guid>>();

            foreach (var pbsTaggable in pbsTaggables)
            {
                if (pbsCount && !pbsSelection.Contains(pbsTaggable.SourceId))
                {
                    continue;
                }

                foreach (var taskTaggable in pbsTaggable.TaskTaggables)
                {
                    if (taskCount && !taskSelection.Contains(taskTaggable.SourceId))
                    {
                        continue;
                    }

                    // A task's own tags take precedence, and only untagged tasks inherit the tags
                    // of their node chain.
                    if (taskTaggable.Tags.Any())
                    {
                        if (taskTaggable.Tags.Select(t => t.TagId).Any(t => userTags.Contains(t)))
                        {
                            result.Add(taskTaggable.SourceId);
                        }
                    }
                    else
                    {
                        if (pbsTags.TryGetValue(pbsTaggable.SourceId, out var tagsOfPBS))
                        {
                            if (tagsOfPBS.Any(t => userTags.Contains(t)))
                            {
                                result.Add(taskTaggable.SourceId);
                            }
                        }
                        else
                        {
                            if (ResolvePBSTags(pbsTaggable.SourceId, pbsTaggables, proposalTaggable, pbsTags).Any(t => userTags.Contains(t)))
                            {
                                result.Add(taskTaggable.SourceId);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the tags that apply to an untagged task's node: the node's own tags, else those of
        /// the nearest tagged or cached ancestor, else the proposal's. It caches the answer under
        /// each node visited.
        /// </summary>
        private IEnumerable<Guid> ResolvePBSTags(Guid pbsId, IEnumerable<PBSTaggableComponentData> pbsTaggables, ProposalTaggableComponentData proposalTaggable, IDictionary<Guid, IEnumerable<Guid>> pbsTags)
        {
            var ids = new List<Guid>();

            var pbs = pbsTaggables.FirstOrDefault(p => p.SourceId == pbsId);
            if (pbs.Tags.Any())
            {
                var tagIds = pbs.Tags.Select(t => t.TagId).ToList();
                pbsTags.Add(pbsId, tagIds);
                return tagIds;
            }
            ids.Add(pbsId);

            IEnumerable<Guid> tgs = Enumerable.Empty<Guid>();
            // Ancestors are found by matching ContainerId against Id, while the cache is keyed by
            // SourceId. For example, with C inside B inside A and only A tagged T1, ids become C,
            // B, A and all three cache T1.
            while (pbs.ContainerId.HasValue && !pbs.Tags.Any())
            {
                pbs = pbsTaggables.FirstOrDefault(p => p.Id == pbs.ContainerId);
                if (pbsTags.TryGetValue(pbs.SourceId, out tgs))
                {
                    break;
                }
                ids.Add(pbs.SourceId);
            }

            // TryGetValue leaves tgs null when the last lookup missed, so null means no cached
            // ancestor was found.
            if (tgs == null || !tgs.Any())
            {
                var pbsOwnerTags = pbs.Tags.Any() ? pbs.Tags.Select(t => t.TagId).ToList() : proposalTaggable.Tags.Select(t => t.TagId).ToList();
                tgs = pbsOwnerTags;
            }

            foreach (var id in ids)
            {
                pbsTags.Add(id, tgs);
            }

            return tgs;
        }
    }
}
