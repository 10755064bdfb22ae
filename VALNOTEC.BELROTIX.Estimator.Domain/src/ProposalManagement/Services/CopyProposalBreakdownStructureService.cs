using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Represents the <see cref="ICopyPBSService"/> service implementation that duplicates a <see cref="ProposalBreakdownStructure"/> from an existing <see cref="Proposal"/>.
    /// </summary>
    public sealed class CopyProposalBreakdownStructureService : ICopyPBSService
    {
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="CopyProposalBreakdownStructureService"/> object.
        /// </summary>
        /// <param name="provider">The <see cref="IServiceProvider"/> instance for retrieving required dependencies.</param>
        public CopyProposalBreakdownStructureService(IServiceProvider provider)
        {
            // Fails at construction, so a missing provider is reported here and not at first use.
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Copy <see cref="ProposalBreakdownStructure"/> records from a source <see cref="Proposal"/> to a new <see cref="Proposal"/>.
        /// </summary>
        /// <param name="user">The <see cref="User"/> that is copying</param>
        /// <param name="sourceProposal">The <see cref="Proposal"/> that is being copied from.</param>
        /// <param name="targetProposal">The <see cref="Proposal"/> that is being copied to.</param>
        /// <param name="results">The <see cref="CopyResult"/> results collection from <see cref="IProposalBreakdownStructureRepository.CopyFromAsync"/>.</param>
        /// <returns>A <see cref="DomainEvent[]"/> of all events from the copy operation.</returns>
        /// <exception cref="ArgumentNullException">Thrown when any of the arguments is null.</exception>
        public DomainEvent[] GenerateCopyDomainEvents(
            User user,
            Proposal sourceProposal,
            Proposal targetProposal,
            IEnumerable<CopyResult> results
        )
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            if (sourceProposal == null)
            {
                throw new ArgumentNullException(nameof(sourceProposal));
            }

            if (targetProposal == null)
            {
                throw new ArgumentNullException(nameof(targetProposal));
            }

            if (results == null)
            {
                throw new ArgumentNullException(nameof(results));
            }

            // results is walked several times below (Count, each Where and each SingleOrDefault
            // inside the helpers), so a lazy sequence is re-evaluated on every pass; an empty set
            // gives an empty array, never null.
            if (results.Count() == 0)
            {
                return Array.Empty<DomainEvent>();
            }

            var events = new List<DomainEvent>();

            // Events are added in this order, so the returned array always lists structure feed
            // events before task feed events, and both before the structures-copied event.
            if (this.TryGetPBSActivityFeedsCopiedDomainEvent(
                user, sourceProposal, targetProposal, results, out ProposalBreakdownStructureActivityFeedsCopied pbsActivityFeedsCopied
            ))
            {
                events.Add(pbsActivityFeedsCopied);
            }

            if (this.TryGetTaskActivityFeedsCopiedDomainEvent(
                user, sourceProposal, targetProposal, results, out TaskActivityFeedsCopied taskActivitiesCopied
            ))
            {
                events.Add(taskActivitiesCopied);
            }

            // The structures-copied event is raised only when at least one structure was copied;
            // copied tasks are then included alongside the structures.
            if (results.Any(r => r.ResultType == CopyResultType.PBS))
            {
                // For results [PBS a, Task b, PBSActivityFeed c] the event carries a and b only,
                // keyed to the target proposal; feed entries are covered by the feed events above.
                events.Add(new ProposalBreakdownStructuresCopied(
                    results.Where(r => r.ResultType == CopyResultType.PBS || r.ResultType == CopyResultType.Task), targetProposal.Id
                ));
            }

            return events.ToArray();
        }
        
        private bool TryGetPBSActivityFeedsCopiedDomainEvent(
            User user,
            Proposal sourceProposal,
            Proposal targetProposal,
            IEnumerable<CopyResult> results,
            out ProposalBreakdownStructureActivityFeedsCopied @event
        )
        {
            @event = null;
            var activityFeedsCopied = results.Where(r => r.ResultType == CopyResultType.PBSActivityFeed);
            if (activityFeedsCopied.Count() == 0)
            {
                return false;
            }

            var copiedFeeds = new List<ProposalBreakdownStructureActivityFeedCopied>();
            foreach (var result in activityFeedsCopied)
            {
                // The parent is looked up among all results, of any type, by OldId; if more than
                // one result shares that OldId, SingleOrDefault throws InvalidOperationException
                // and no events are returned.
                var oldParent = results.SingleOrDefault(r => r.OldId == result.OldParentId);

                // A parent with no OldParentId gets default(EntityId) as its parent, so a
                // top-level structure is rebuilt with the default id; the old structure belongs to
                // the source proposal and the new one to the target.
                var oldPbs = ProposalBreakdownStructure.Factory.CreateSub(
                    oldParent.OldId,
                    oldParent.OldParentId.HasValue ? oldParent.OldParentId.Value : default(EntityId),
                    sourceProposal.Id,
                    oldParent.OldName,
                    true
                );
                var newPbs = ProposalBreakdownStructure.Factory.CreateSub(
                    oldParent.NewId,
                    oldParent.NewParentId.HasValue ? oldParent.NewParentId.Value : default(EntityId),
                    targetProposal.Id,
                    oldParent.NewName,
                    true
                );
                // The copied feed takes the feed result's NewId and hangs off the rebuilt new
                // structure, with the copying user as its only follower.
                var copiedFeed = ProposalBreakdownStructureActivityFeed.Factory.CopyFrom(
                    result.NewId,
                    newPbs,
                    new Follower[] { new Follower(user.Id, user.Name) }
                );

                copiedFeeds.Add(new ProposalBreakdownStructureActivityFeedCopied(copiedFeed, oldPbs, newPbs));
            }

            @event = new ProposalBreakdownStructureActivityFeedsCopied(copiedFeeds);
            return true;
        }

        /// <summary>
        /// Same pattern as the structure-feed helper, but for TaskActivityFeed results, rebuilding
        /// the parent as old and new Task objects.
        /// </summary>
        private bool TryGetTaskActivityFeedsCopiedDomainEvent(
            User user,
            Proposal sourceProposal,
            Proposal targetProposal,
            IEnumerable<CopyResult> results,
            out TaskActivityFeedsCopied @event
        )
        {
            @event = null;
            var activityFeedsCopied = results.Where(r => r.ResultType == CopyResultType.TaskActivityFeed);
            if (activityFeedsCopied.Count() == 0)
            {
                return false;
            }

            var copiedFeeds = new List<TaskActivityFeedCopied>();
            foreach (var result in activityFeedsCopied)
            {
                var oldParent = results.SingleOrDefault(r => r.OldId == result.OldParentId);

                // One Duration with value 1 and constraint 1 is shared by both rebuilt tasks; no
                // real durations are read from the copy results.
                var duration = new Duration(new DurationValue(1), new DurationConstraint(1));
                var oldTask = Task.Factory.Create(
                    oldParent.OldId,
                    sourceProposal.Id,
                    oldParent.OldParentId.HasValue ? oldParent.OldParentId.Value : default(EntityId),
                    oldParent.OldName,
                    duration
                );
                var newTask = Task.Factory.Create(
                    oldParent.NewId,
                    targetProposal.Id,
                    oldParent.NewParentId.HasValue ? oldParent.NewParentId.Value : default(EntityId),
                    oldParent.NewName,
                    duration
                );
                // Unlike the structure feed, the task feed factory receives both the old and the
                // new task and a single Follower rather than an array.
                var copiedFeed = TaskActivityFeed.Factory.CopyFrom(
                    result.NewId,
                    oldTask,
                    newTask,
                    new Follower(user.Id, user.Name)
                );

                copiedFeeds.Add(new TaskActivityFeedCopied(copiedFeed, oldTask, newTask));
            }

            @event = new TaskActivityFeedsCopied(copiedFeeds);
            return true;
        }
    }
}
