/*
 * Repository contract for task activity feeds. It joins the generic activity-feed repository
 * (TaskActivityFeed plus TaskActivitySnapshot) and the entity repositories with lookups by
 * proposal and by a set of tasks.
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
    public interface ITaskActivityRepository :
        IActivityFeedRepository<TaskActivityFeed, TaskActivitySnapshot>,
        IRepository<TaskActivityFeed>,
        IRepository
    {
        /// <summary>
        /// The feed cache and user cache are optional and default to null.
        /// </summary>
        Task<IEnumerable<TaskActivityFeed>> FindByProposalAsync(EntityId proposal,
            ITaskActivityFeedCache cache = null, IUserCache userCache = null);

        /// <summary>
        /// Task here is ProposalManagement.Model.Task, not System.Threading.Tasks.Task; each result
        /// tuple pairs a feed with one such task.
        /// </summary>
        Task<IEnumerable<Tuple<TaskActivityFeed, ProposalManagement.Model.Task>>> FindByTasksAsync(IEnumerable<ProposalManagement.Model.Task> tasks);
    }
}
