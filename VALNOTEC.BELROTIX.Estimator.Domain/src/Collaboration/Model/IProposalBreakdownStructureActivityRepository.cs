/*
 * Repository contract for proposal breakdown structure activity feeds. It joins the generic
 * activity-feed repository (feed plus ProposalBreakdownStructureActivitySnapshot) and the entity
 * repositories with three extra lookups: related feeds for one feed, feeds by proposal, and feeds
 * for a list of breakdown structures.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public interface IProposalBreakdownStructureActivityRepository :
        IActivityFeedRepository<ProposalBreakdownStructureActivityFeed, ProposalBreakdownStructureActivitySnapshot>,
        IRepository<ProposalBreakdownStructureActivityFeed>,
        IRepository
    {
        /// <summary>
        /// Synchronous, unlike the other two lookups; the feed cache and user cache are optional
        /// and default to null.
        /// </summary>
        IEnumerable<ActivityFeedInfo> FindHierarchicalActivityFeeds(
            ProposalBreakdownStructureActivityFeed feed,
            IProposalBreakdownStructureActivityFeedCache cache = null,
            IUserCache userCache = null
            );

        /// <summary>
        /// Async lookup keyed by proposal id, taking the same optional caches, which default to
        /// null.
        /// </summary>
        Task<IEnumerable<ProposalBreakdownStructureActivityFeed>> FindByProposalAsync(
            EntityId proposalId,
            IProposalBreakdownStructureActivityFeedCache cache = null,
            IUserCache userCache = null
            );

        /// <summary>
        /// Each result is a tuple pairing a feed with a ProposalBreakdownStructure; no caches can
        /// be passed here.
        /// </summary>
        Task<IEnumerable<Tuple<ProposalBreakdownStructureActivityFeed, ProposalBreakdownStructure>>>
            FindByPBSListAsync(IEnumerable<ProposalBreakdownStructure> pbsList);
    }
}
