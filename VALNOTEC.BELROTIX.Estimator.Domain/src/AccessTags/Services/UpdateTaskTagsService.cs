/*
 * Applies a requested change of access tags to one task and carries it through the task's
 * surrounding structure. It loads the task's structure from the taggable-component repository,
 * builds a node tree from it and works out the tags to add and remove. It then runs a TaskVisitor
 * over the tree with an edit context and afterwards reads that context for updated components.
 * Each updated component is saved, notified through OnTagsUpdated and returned in the response.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;


namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class UpdateTaskTagsService
    : IUpdateTaskTagsService
    {
        private readonly IServiceProvider provider;

        public UpdateTaskTagsService(IServiceProvider provider)
        {
            this.provider = provider;
        }

        public async Task<UpdateAccessTagsResponse> UpdateAsync(Task task, 
            UpdateAccessTagsInfo info, 
            TaggableUser taggableUser)
        {
            if(task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }
            if(info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }
            if(taggableUser == null)
            {
                throw new ArgumentNullException(nameof(taggableUser));
            }

            var repository = provider.GetService<
                ITaggableComponentRepository
            >();
            var taskStructure = await repository.GetTaskStructureAsync(
                task.Proposal,
                task.Id
            );

            var service = provider.GetService<
                IBuildCompositeStructureService
            >();
            var structure = service.Build(taskStructure);

            var context = new TaggableEditContext();

            // Holds the ids of the user's own tags, which are passed to the visitor along with the
            // additions and removals.
            var tags = taggableUser.Tags.Select(
                t => t.Tag
            )
            .ToList();

            UpdateInfo u;
            // A task with no tags of its own first takes over all of its master's tags; removals
            // are then worked out against that inherited set, and info.Remove is not used.
            // Example: master A and B with info.Add B and C give the target A and B, then toAdd C
            // and notSet A.
            if(taskStructure.Target.Tags.Count() == 0)
            {
                var set = taskStructure.Master.Tags
                .Select(
                    t => t.Tag
                )
                .ToList();
                foreach(var tag in set)
                {
                    taskStructure.Target.Add(
                        tag
                    );
                }
                var notSet = set.Except(info.Add).ToList();
                var toAdd = info.Add.Except(set).ToList();
                u = new UpdateInfo(
                    taskStructure.Target, tags, toAdd, notSet
                );
            }
            else
            {
                u = new UpdateInfo(
                    taskStructure.Target,
                    tags,
                    info.Add,
                    info.Remove
                );
            }
            var visitor = new TaskVisitor(u, context);
           
            // Only a PBS or proposal node can be the root of the built structure; any other root
            // fails with InvalidOperationException before any component is saved.
            if(structure is PBSNode p)
            {
                p.Accept(visitor);
            }
            else if(structure is ProposalNode prop)
            {
                prop.Accept(visitor);
            }
            else
            {
                throw new InvalidOperationException();
            }
            var aggregates = new List<AggregateRoot>();
            foreach(var component in context.GetUpdated())
            {
                repository.Update(component);
                // A component left with no tags is notified with the root structure component's
                // tags instead of its own empty set.
                var tagsContext = (component.Tags.Any())?component.Tags:structure.Component.Tags;
                component.OnTagsUpdated(task.ProposalBreakdownStructure, tagsContext);
                aggregates.Add(component);
            }
            return new UpdateAccessTagsResponse(
                aggregates
            );
        }
    }
}
