/*
 * Checks whether a group of tasks may move into a proposal breakdown structure by comparing access
 * tags. The move fails when any tag found on the tasks is missing from the tags resolved for the
 * target structure, and VerifyMoveTasksResult carries only that failed flag.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;


namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class VerifyMoveTasksResult
    {
        public VerifyMoveTasksResult(bool failed)
        {
            Failed = failed;
        }
        public bool Failed { get; }
    }


    public sealed class VerifyCanMoveAllTasksService
    : IVerifyCanMoveAllTasksService
    {
        private readonly IServiceProvider provider;


        public VerifyCanMoveAllTasksService(
            IServiceProvider provider
        )
        {
            this.provider = provider;
        }

        public async Task<VerifyMoveTasksResult> VerifyAsync(
            IEnumerable<Task> tasks, ProposalBreakdownStructure target)
        {
            var repository = provider.GetService<
                ITaggableComponentRepository
            >();
            // When the repository reports no tags for the target's proposal, nothing is compared
            // and the move is reported as not failed.
            if(!await repository.HasTagsAsync(target.Proposal))
            {
                return new VerifyMoveTasksResult(false);
            }
            var taskTags = await repository.ResolveTasksTagsAsync(
                tasks
            );
            var pbsTags = await repository.ResolvePBSTagsAsync(
                target
            );
            // Example: tasks carrying A and C, checked against a structure with A and B, leave C
            // after Except, so failed is true; tasks with no tags at all give false.
            bool failed = taskTags.Except(pbsTags).Any();
            return new VerifyMoveTasksResult(failed);
        }
    }


}
