/*
 * Bundles the inputs for moving elements into a target breakdown structure: the proposal, the
 * target structure, and the tasks, resource aliases and trips involved. The Has flags let callers
 * skip empty groups.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public class MoveElementsInfo
    {
        /// <summary>
        /// Each argument must be non-null, but empty collections are accepted and are reported
        /// through the Has flags.
        /// </summary>
        public MoveElementsInfo(Proposal proposal, ProposalBreakdownStructure targetPBS, IEnumerable<Task> tasks, IEnumerable<ResourceAlias> aliases, IEnumerable<Travel> trips)
        {
            this.Proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
            this.TargetPBS = targetPBS ?? throw new ArgumentNullException(nameof(targetPBS));
            this.Tasks = tasks ?? throw new ArgumentNullException(nameof(tasks));
            this.Aliases = aliases ?? throw new ArgumentNullException(nameof(aliases));
            this.Trips = trips ?? throw new ArgumentNullException(nameof(trips));
        }

        public Proposal Proposal { get; private set; }

        public ProposalBreakdownStructure TargetPBS { get; private set; }

        public IEnumerable<Task> Tasks { get; private set; }

        public IEnumerable<ResourceAlias> Aliases { get; private set; }

        public IEnumerable<Travel> Trips { get; private set; }

        /// <summary>
        /// Count() walks the whole sequence on every read unless it is a materialized collection,
        /// and a deferred query is evaluated again each time.
        /// </summary>
        public bool HasTasks => this.Tasks.Count() > 0;

        public bool HasAliases => this.Aliases.Count() > 0;

        public bool HasTrips => this.Trips.Count() > 0;
    }
}
