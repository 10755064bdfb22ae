/*
 * Reads and stages changes to proposal rows through an Entity Framework Core context, leaving out
 * rows flagged as templates. Id lookups try a caller's proposal cache first, then unsaved tracked
 * entries, then the database, and turn rows into domain proposals with DataHelper. Create, Update,
 * UpdateBatch and DeleteAsync only change the tracked state, so the caller must save the context.
 * Copy and CreateFromTemplate skip the change tracker and run stored procedures directly on the
 * context's connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Create;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using Task = System.Threading.Tasks.Task;
using static VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories.ProposalTemplateRepository;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
	/// <summary>
	/// Proposals are the rows of the proposal table that are not templates.
	/// </summary>
	public class ProposalRepository : BaseContextProvider,
	                                  IProposalRepository
	{
		public ProposalRepository(EstimatorDatabaseContext context) : base(context)
		{
		}

		/// <summary>
		/// Name and version must both match, so one name with another version counts as a different
		/// proposal. Only saved rows are checked, unlike the id overload.
		/// </summary>
		public virtual async Task<bool> ExistsAsync(ProposalName name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			return await Context.ProposalSet
				.AnyAsync(p => p.Name == name.Name && p.Version == name.Version && p.IsTemplate == false);
		}

		/// <summary>
		/// A proposal added in this context but not yet saved also counts as existing.
		/// </summary>
		public virtual async Task<bool> ExistsAsync(EntityId id)
		{
			if (id == null)
				throw new ArgumentNullException("id");

			// A database query cannot see entities that are added but not saved, so those are
			// searched in the change tracker only when no saved row matches.
			if (await Context.ProposalSet.AnyAsync(p => p.Id == id.Value && p.IsTemplate == false))
			{
				return true;
			}

			return Context.ChangeTracker.Entries<ProposalData>()
				.Any(p => p.State == EntityState.Added && p.Entity.Id == id.Value && p.Entity.IsTemplate == false);
		}

		/// <summary>
		/// With no cache, each call maps a fresh proposal.
		/// </summary>
		public virtual Task<Proposal> FindByAsync(EntityId id)
		{
			return FindByAsync(id, null);
		}

		/// <summary>
		/// Unsaved added or modified entries win over the database row; a proposal found is kept
		/// in the cache.
		/// </summary>
		public virtual async Task<Proposal> FindByAsync(EntityId id, IProposalCache cache)
		{
			if (id == null)
				throw new ArgumentNullException("id");

			// A cache hit returns the stored instance without reading the context.
			if (cache != null && cache.Exists(id))
			{
				return cache[id];
			}

			// SingleOrDefault throws if more than one added or modified entry has this id. This
			// lookup does not filter templates.
			var data = Context.ChangeTracker.Entries<ProposalData>()
				.SingleOrDefault(e => (e.State == EntityState.Added || e.State == EntityState.Modified) && e.Entity.Id == id.Value)?.Entity;

			// The database is queried only when no tracked entry matched.
			data ??= await Context.ProposalSet
				.SingleOrDefaultAsync(p => p.Id == id.Value && p.IsTemplate == false);

			// This template check covers the tracked entry, whose lookup above did not filter
			// templates.
			if (data == null || data.IsTemplate)
			{
				return null;
			}

			var proposal = DataHelper.GetProposal(data);
			cache?.Add(id, proposal);

			return proposal;
		}

		/// <summary>
		/// Only the database is searched, so unsaved proposals are not found by name. The cache is
		/// checked after the query, keyed by the row's id, so an instance already cached is
		/// returned instead of a new mapping.
		/// </summary>
		public virtual async Task<Proposal> FindByNameAsync(ProposalName name, IProposalCache cache = null)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			var data = await Context.ProposalSet
				.SingleOrDefaultAsync(p => p.Name == name.Name && p.Version == name.Version && p.IsTemplate == false);

			if (data == null)
			{
				return null;
			}

			var id = new EntityId(data.Id);
			if (cache != null && cache.Exists(id))
			{
				return cache[id];
			}

			var proposal = DataHelper.GetProposal(data);
			cache?.Add(id, proposal);

			return proposal;
		}

		/// <summary>
		/// False when a task of the proposal, moved by minus the delta as tasks are, would start
		/// before the start or end beyond the new duration.
		/// </summary>
		public virtual async Task<bool> CanChangeDurationAsync(Proposal proposal, DurationAdjustment adjustment)
		{
			if (proposal == null)
				throw new ArgumentNullException("proposal");

			if (adjustment == null)
				throw new ArgumentNullException("adjustment");

			// Example with delta 2 and duration 10: a task at offset 1 gives 1 - 2 = -1, below
			// zero, so the result is false. A task at offset 5 with length 6 gives 3 + 6 = 9,
			// which fits. Offset 6 with length 7 gives 11, which is beyond 10. A proposal with no
			// tasks always gives true.
			int delta = adjustment.Delta.Value;
			int duration = adjustment.Value.Value;

			return !await Context.TaskSet
				.AnyAsync(t => t.ProposalBreakdownStructure.ProposalDataId == proposal.Id.Value
					&& (t.DurationOffset - delta < 0 || t.DurationOffset - delta + t.DurationLength > duration));
		}

		/// <summary>
		/// True when no other proposal already uses the name and version.
		/// </summary>
		public virtual async Task<bool> CanRenameAsync(EntityId id, ProposalName name)
		{
			if (id == null)
				throw new ArgumentNullException("id");

			if (name == null)
				throw new ArgumentNullException("name");

			// The proposal's own id is left out, so renaming to its current name and version
			// returns true.
			return !await Context.ProposalSet
				.AnyAsync(p => p.Name == name.Name && p.Version == name.Version && p.Id != id.Value && p.IsTemplate == false);
		}

		public void Create(Proposal proposal)
		{
			if (proposal == null)
				throw new ArgumentNullException("proposal");

			// The snapshot is converted to a row and staged as added. It is inserted when the
			// context is saved.
			Context.ProposalSet.Add(DataHelper.GetData(proposal.GetSnapshot()));
		}

		/// <summary>
		/// Throws if no saved proposal has this id.
		/// </summary>
		public virtual void Update(Proposal proposal)
		{
			if (proposal == null)
				throw new ArgumentNullException("proposal");

			// The row comes back tracked, so the changes Map makes to it are written on the next
			// save.
			var data = Context.ProposalSet
				.Single(p => p.Id == proposal.Id.Value && p.IsTemplate == false);

			DataHelper.Map(data, proposal.GetSnapshot());
		}

		public virtual void UpdateBatch(IEnumerable<Proposal> proposals)
		{
			if (proposals == null)
				throw new ArgumentNullException("proposals");

			// ToDictionary throws on two proposals with the same id.
			var snapshots = proposals.Select(p => p.GetSnapshot()).ToDictionary(s => s.Id);
			var ids = snapshots.Keys.ToList();

			// Ids with no row in the table are skipped without error.
			foreach (var data in Context.ProposalSet.Where(p => ids.Contains(p.Id)).ToList())
			{
				DataHelper.Map(data, snapshots[data.Id]);
			}
		}

		public async Task DeleteAsync(IEnumerable<Proposal> aggregates)
		{
			if (aggregates == null)
				throw new ArgumentNullException(nameof(aggregates));

			// Count() enumerates the input once. An empty input returns without querying.
			if (aggregates.Count() == 0)
				return;

			var ids = aggregates.Select(p => p.Id.Value).ToList();
			// The rows are loaded so RemoveRange can mark them deleted. Ids with no row are
			// ignored, and the deletion runs on the next save.
			var proposalData = await Context.ProposalSet.Where(p => ids.Contains(p.Id)).ToArrayAsync();

			Context.ProposalSet.RemoveRange(proposalData);
		}

		/// <summary>
		/// Copies the proposal with its content in the database (stored procedure CopyProposal);
		/// one row per copied proposal, breakdown structure element and task, and per new activity
		/// feed of these, which the user follows.
		/// </summary>
		public async Task<IEnumerable<CopyResult>> Copy(EntityId userId, EntityId sourceId, EntityId newId, ProposalName newProposalName, StandardText newDescription)
		{
			if (userId == null)
				throw new ArgumentNullException("userId");

			if (sourceId == null)
				throw new ArgumentNullException("sourceId");

			if (newId == null)
				throw new ArgumentNullException("newId");

			if (newProposalName == null)
				throw new ArgumentNullException("newProposalName");

			// The connection belongs to the context and is not disposed here.
			var conn = Context.Database.GetDbConnection();
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = "CopyProposal";
				cmd.CommandType = System.Data.CommandType.StoredProcedure;

				cmd.Parameters.Add(CreateDbParameter(cmd, "@SourceId", sourceId.Value));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@ProposalId", newId.Value));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@Name", newProposalName.Name));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@Version", newProposalName.Version, true));
				// The description is optional, and a null is passed on as the parameter value.
				cmd.Parameters.Add(CreateDbParameter(cmd, "@Description", newDescription?.Value, true));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@UserId", userId.Value));

				// Opens the context's connection if it is not open yet. The context then keeps it
				// open until it is closed or the context is disposed.
				Context.Database.OpenConnection();

				// The rows are read in full inside the using block, before the command is
				// disposed.
				return await ReadCopyResultsAsync(cmd);
			}
		}

		/// <summary>
		/// Runs a copy procedure and reads its rows: old id, name and parent, new id, name and
		/// parent, and the result type.
		/// </summary>
		internal static async Task<IEnumerable<CopyResult>> ReadCopyResultsAsync(DbCommand cmd)
		{
			// Columns are read by position, so the procedure must return them in this order.
			// Columns 0 and 3 must not be null or GetGuid throws. The integer in column 6 is cast
			// to CopyResultType without a range check.
			var resultData = new List<CopyResult>();
			using (var reader = await cmd.ExecuteReaderAsync())
			{
				while (await reader.ReadAsync())
				{
					resultData.Add(new CopyResult
					{
						OldId = reader.GetGuid(0),
						OldName = !reader.IsDBNull(1) ? reader.GetString(1) : null,
						OldParentId = !reader.IsDBNull(2) ? reader.GetGuid(2) : (Guid?)null,
						NewId = reader.GetGuid(3),
						NewName = !reader.IsDBNull(4) ? reader.GetString(4) : null,
						NewParentId = !reader.IsDBNull(5) ? reader.GetGuid(5) : (Guid?)null,
						ResultType = (CopyResultType)reader.GetInt32(6)
					});
				}
			}

			// The list is complete and the reader is closed before returning, so the caller can
			// enumerate the results after the command is gone.
			return resultData;
		}

		/// <summary>
		/// Creates the proposal from the template with its content in the database (stored
		/// procedure CreateProposalFromTemplate), with the given dates and calendar settings; its
		/// elements and tasks get activity feeds that the user follows.
		/// </summary>
		public async Task<IEnumerable<CreateResult>> CreateFromTemplate(EntityId templateId, EntityId id, ProposalName name, StandardText description, DateTime dueDate, Timescale timescale, FiscalStartMonth fiscalStartMonth, FiscalYearDefinition fiscalYearDefinition, Period period, int duration, EntityId userId)
		{
			if (templateId == null)
				throw new ArgumentNullException("templateId");

			if (id == null)
				throw new ArgumentNullException("id");

			if (name == null)
				throw new ArgumentNullException("name");

			// Uses the context's connection the same way Copy does. Unlike Copy, userId is
			// optional here.
			var conn = Context.Database.GetDbConnection();
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = "CreateProposalFromTemplate";
				cmd.CommandType = System.Data.CommandType.StoredProcedure;

				cmd.Parameters.Add(CreateDbParameter(cmd, "@TemplateId", templateId.Value));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@ProposalId", id.Value));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@Name", name.Name));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@Version", name.Version, true));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@Description", description?.Value, true));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@DueDate", dueDate));
				// The timescale and fiscal settings are sent as bytes.
				cmd.Parameters.Add(CreateDbParameter(cmd, "@Timescale", (byte)timescale));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@FiscalStartMonth", (byte)fiscalStartMonth));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@FiscalYearDefinition", (byte)fiscalYearDefinition));
				// When there is no period, the start, end and date type parameters are all null.
				cmd.Parameters.Add(CreateDbParameter(cmd, "@StartDate", period?.StartDate, true));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@EndDate", period?.EndDate, true));
				// The cast to object lets null and the byte share one type in the conditional.
				cmd.Parameters.Add(CreateDbParameter(cmd, "@DateType", period == null ? (object)null : (byte)period.DateType, true));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@Duration", duration));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@UserId", userId?.Value, true));

				Context.Database.OpenConnection();

				var resultData = new List<CreateResult>();
				using (var reader = await cmd.ExecuteReaderAsync())
				{
					while (await reader.ReadAsync())
					{
						// Each row holds three columns read by position: the template item id, the
						// new id and the new name, which may be null.
						resultData.Add(new CreateResult
						{
							TemplateId = reader.GetGuid(0),
							NewId = reader.GetGuid(1),
							NewName = !reader.IsDBNull(2) ? reader.GetString(2) : null
						});
					}
				}

				return resultData;
			}
		}
	}
}
