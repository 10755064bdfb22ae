using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using Task = System.Threading.Tasks.Task;
using static VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories.ProposalTemplateRepository;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// Elements of the proposal breakdown structure. Reads see elements added in this context and
    /// not yet saved, as the other breakdown structure stores do.
    /// </summary>
    public class ProposalBreakdownStructureRepository : BaseContextProvider, IProposalBreakdownStructureRepository
    {
        public ProposalBreakdownStructureRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        public virtual async Task<bool> ExistsAsync(EntityId proposal, ElementName name)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            return (await FindElementsAsync(e => e.ProposalDataId == proposal.Value && e.Name == name.Value)).Any();
        }

        public virtual async Task<bool> ExistsAsync(EntityId proposal, EntityId element)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            if (element == null)
                throw new ArgumentNullException(nameof(element));

            return (await FindElementsAsync(e => e.ProposalDataId == proposal.Value && e.Id == element.Value)).Any();
        }

        /// <summary>
        /// True when parent is an ancestor of element, at any depth.
        /// </summary>
        public virtual async Task<bool> IsChildAsync(ProposalBreakdownStructure element, ProposalBreakdownStructure parent)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            if (parent == null)
                throw new ArgumentNullException(nameof(parent));

            var elements = (await FindElementsAsync(e => e.ProposalDataId == element.Proposal.Value))
                .ToDictionary(e => e.Id);

            Guid? current = element.Parent?.Value;
            while (current.HasValue && elements.ContainsKey(current.Value))
            {
                if (current.Value == parent.Id.Value)
                    return true;

                current = elements[current.Value].ParentId;
            }

            return false;
        }

        /// <summary>
        /// True when no other element of the proposal already has the name.
        /// </summary>
        public virtual async Task<bool> CanRenameAsync(EntityId proposal, EntityId element, ElementName name)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            if (element == null)
                throw new ArgumentNullException(nameof(element));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            return !(await FindElementsAsync(e => e.ProposalDataId == proposal.Value && e.Name == name.Value && e.Id != element.Value)).Any();
        }

        public virtual Task<ProposalBreakdownStructure> FindByAsync(EntityId id)
        {
            return FindByAsync(id, null);
        }

        public virtual async Task<ProposalBreakdownStructure> FindByAsync(EntityId id, IProposalBreakdownStructureCache cache)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            if (cache != null && cache.Exists(id))
                return cache[id];

            var data = (await FindElementsAsync(e => e.Id == id.Value)).SingleOrDefault();

            return data == null ? null : Convert(data, cache);
        }

        public virtual async Task<ProposalBreakdownStructure> FindByNameAsync(EntityId proposal, ElementName name, IProposalBreakdownStructureCache cache = null)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            var data = (await FindElementsAsync(e => e.ProposalDataId == proposal.Value && e.Name == name.Value)).FirstOrDefault();

            return data == null ? null : Convert(data, cache);
        }

        public virtual async Task<IEnumerable<ProposalBreakdownStructure>> FindAllAsync(EntityId proposal, IProposalBreakdownStructureCache cache = null)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            return (await FindElementsAsync(e => e.ProposalDataId == proposal.Value))
                .Select(e => Convert(e, cache))
                .ToList();
        }

        /// <summary>
        /// The direct children of the parent; a null parent gives the root elements.
        /// </summary>
        public virtual async Task<IEnumerable<ProposalBreakdownStructure>> FindByParent(EntityId proposal, EntityId parentId, IProposalBreakdownStructureCache cache = null)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            Guid? parent = parentId?.Value;

            return (await FindElementsAsync(e => e.ProposalDataId == proposal.Value && e.ParentId == parent))
                .Select(e => Convert(e, cache))
                .ToList();
        }

        /// <summary>
        /// True when the element holds tasks, resource aliases or trips.
        /// </summary>
        public virtual async Task<bool> HasEstimateData(EntityId element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            return await Context.TaskSet.AnyAsync(t => t.ProposalBreakdownStructureId == element.Value)
                || await Context.ResourceAliasSet.AnyAsync(a => a.ProposalBreakdownStructureId == element.Value)
                || await Context.TravelSet.AnyAsync(t => t.ProposalBreakdownStructureId == element.Value);
        }

        public virtual async Task CreateAsync(ProposalBreakdownStructure element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            await Context.ProposalBreakdownStructureSet.AddAsync(DataHelper.GetData(element.GetSnapshot()));
        }

        public virtual async Task CreateBatchAsync(IEnumerable<ProposalBreakdownStructure> elements)
        {
            if (elements == null)
                throw new ArgumentNullException(nameof(elements));

            await Context.ProposalBreakdownStructureSet.AddRangeAsync(elements.Select(e => DataHelper.GetData(e.GetSnapshot())).ToList());
        }

        /// <summary>
        /// Throws when no element has this id.
        /// </summary>
        public virtual async Task UpdateAsync(ProposalBreakdownStructure element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            var data = Context.ProposalBreakdownStructureSet.Local.SingleOrDefault(e => e.Id == element.Id.Value)
                ?? await Context.ProposalBreakdownStructureSet.SingleAsync(e => e.Id == element.Id.Value);

            DataHelper.Map(data, element.GetSnapshot());
        }

        public virtual async Task DeleteAsync(IEnumerable<ProposalBreakdownStructure> aggregates)
        {
            if (aggregates == null)
                throw new ArgumentNullException(nameof(aggregates));

            var ids = aggregates.Select(e => e.Id.Value).ToList();
            if (ids.Count == 0)
                return;

            var data = await Context.ProposalBreakdownStructureSet.Where(e => ids.Contains(e.Id)).ToArrayAsync();

            Context.ProposalBreakdownStructureSet.RemoveRange(data);
        }

        /// <summary>
        /// Copies the element in the database (stored procedure CopyProposalBreakdownStructure),
        /// with what the flags ask for; one row per copied element and task, and per new activity
        /// feed of these, which the user follows.
        /// </summary>
        public async Task<IEnumerable<CopyResult>> CopyAsync(EntityId userId, EntityId sourceId, EntityId newId, EntityId parentId, PBSName newPBSName, StandardText newDescription, bool copyChildren, bool copyTasks, bool copyResources, bool copyTrips, bool copyEstimates)
        {
            if (userId == null)
                throw new ArgumentNullException(nameof(userId));

            if (sourceId == null)
                throw new ArgumentNullException(nameof(sourceId));

            if (newId == null)
                throw new ArgumentNullException(nameof(newId));

            if (newPBSName == null)
                throw new ArgumentNullException(nameof(newPBSName));

            var conn = Context.Database.GetDbConnection();
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "CopyProposalBreakdownStructure";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                cmd.Parameters.Add(CreateDbParameter(cmd, "@SourceId", sourceId.Value));
                cmd.Parameters.Add(CreateDbParameter(cmd, "@NewId", newId.Value));
                cmd.Parameters.Add(CreateDbParameter(cmd, "@ParentId", parentId?.Value, true));
                cmd.Parameters.Add(CreateDbParameter(cmd, "@Name", newPBSName.Value));
                cmd.Parameters.Add(CreateDbParameter(cmd, "@Description", newDescription?.Value, true));
                cmd.Parameters.Add(CreateDbParameter(cmd, "@CopyChildren", copyChildren));
                cmd.Parameters.Add(CreateDbParameter(cmd, "@CopyTasks", copyTasks));
                cmd.Parameters.Add(CreateDbParameter(cmd, "@CopyResources", copyResources));
                cmd.Parameters.Add(CreateDbParameter(cmd, "@CopyTrips", copyTrips));
                cmd.Parameters.Add(CreateDbParameter(cmd, "@CopyEstimates", copyEstimates));
                cmd.Parameters.Add(CreateDbParameter(cmd, "@UserId", userId.Value));

                Context.Database.OpenConnection();

                return await ProposalRepository.ReadCopyResultsAsync(cmd);
            }
        }

        private ProposalBreakdownStructure Convert(ProposalBreakdownStructureData data, IProposalBreakdownStructureCache cache)
        {
            var id = new EntityId(data.Id);
            if (cache != null && cache.Exists(id))
                return cache[id];

            var element = ProposalBreakdownStructure.Factory.CreateFrom(DataHelper.GetSnapshot(data));
            cache?.Add(id, element);

            return element;
        }

        /// <summary>
        /// Stored rows less those deleted in this context, plus those added and not yet saved.
        /// </summary>
        private async Task<IEnumerable<ProposalBreakdownStructureData>> FindElementsAsync(Expression<Func<ProposalBreakdownStructureData, bool>> filter)
        {
            var stored = await Context.ProposalBreakdownStructureSet.Where(filter).ToListAsync();
            var local = Context.ProposalBreakdownStructureSet.Local.Where(filter.Compile());

            return stored.Union(local)
                .Where(e => Context.Entry(e).State != EntityState.Deleted)
                .ToList();
        }
    }
}
