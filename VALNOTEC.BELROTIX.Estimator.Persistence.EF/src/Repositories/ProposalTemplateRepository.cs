/*
 * Stores and reads proposal templates, which share the proposal table with proposals and are told
 * apart by its IsTemplate flag. Create, Update and DeleteAsync only stage changes in the EF
 * context, and the rows are written when the context is saved. Copy and CreateFromProposal instead
 * run stored procedures on the context's own connection; the procedures write the data themselves
 * and report the rows they produced. Some lookups also read the change tracker, so templates added
 * or modified in the current context but not yet saved are visible to them.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Create;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
	public class ProposalTemplateRepository : BaseContextProvider,
	                                          IProposalTemplateRepository
	{
		public ProposalTemplateRepository(EstimatorDatabaseContext context) : base(context)
		{
		}

		/// <summary>
		/// Copies template sourceId into a new template newId through the CopyProposalTemplate
		/// procedure and returns one result per row it reports, or an empty list if it reports
		/// none. newDescription is not checked and may be null, in which case it is sent as SQL
		/// NULL.
		/// </summary>
		public async Task<IEnumerable<CopyTemplateResult>> Copy(EntityId userId, EntityId sourceId, EntityId newId, TemplateName newTemplateName, StandardText newDescription)
		{
			if (userId == null)
				throw new System.ArgumentNullException("userId");

		    if (sourceId == null)
				throw new System.ArgumentNullException("sourceId");

		    if (newId == null)
				throw new System.ArgumentNullException("newId");

		    if (newTemplateName == null)
				throw new System.ArgumentNullException("newTemplateName");

			var conn = Context.Database.GetDbConnection();
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = "CopyProposalTemplate";
				cmd.CommandType = System.Data.CommandType.StoredProcedure;
				
				cmd.Parameters.Add(CreateDbParameter(cmd, "@SourceId", sourceId.Value));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@TemplateId", newId.Value));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@Name", newTemplateName.Name));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@Description", newDescription?.Value, true));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@UserId", userId.Value));

				// GetDbConnection does not open the connection, so it is opened through the
				// context before the reader runs.
				Context.Database.OpenConnection();

				var resultData = new List<CopyTemplateResult>();
				// Rows are read by position: column 0 is the source id, column 1 the new id, and
				// column 2 the new name, which may be NULL.
				var reader = await cmd.ExecuteReaderAsync();
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						resultData.Add(new CopyTemplateResult
						               {
							               SourceTemplateId = reader.GetGuid(0),
							               NewTemplateId = reader.GetGuid(1),
							               NewTemplateName = !reader.IsDBNull(2) ? reader.GetString(2) : null
						               });
					}
				}

				reader.Close();

				return resultData;
			}
		}

		public void Create(ProposalTemplate template)
		{
			if (template == null)
				throw new System.ArgumentNullException("template");

			// Only the insert is staged here; the row is written when the context is saved.
			var dataModel = DataHelper.GetData(template.GetSnapshot());

			Context.ProposalSet.Add(dataModel);
		}

	    public async Task DeleteAsync(IEnumerable<ProposalTemplate> aggregates)
	    {
		    if (aggregates == null)
			    throw new ArgumentNullException(nameof(aggregates));

		    // An empty sequence returns before any query runs.
		    if(aggregates.Count() == 0)
			    return;

		    var ids = aggregates.Select(p => p.Id.Value);
		    // Loads the matching rows so that they become tracked and can be removed. The removal
		    // stays pending until the context is saved.
		    var proposalData = await Context.ProposalSet.Where(p => ids.Any(id => id == p.Id)).ToArrayAsync();

		    Context.ProposalSet.RemoveRange(proposalData);
	    }

	    public virtual void Update(ProposalTemplate template)
        {
            if (template == null)
                throw new ArgumentNullException("template");

            // Single throws if no template row has this id, so updating a template that was never
            // stored fails instead of adding a new row.
            var templateData = Context.ProposalSet
                .Single(p => p.Id == template.Id.Value && p.IsTemplate == true);

            DataHelper.Map(templateData, template.GetSnapshot());
        }

        public virtual async Task<bool> ExistsAsync(TemplateName name)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            return await Context.ProposalSet.AnyAsync(p => p.Name == name.Name && p.IsTemplate == true);
        }

        public virtual async Task<bool> ExistsAsync(EntityId id)
        {
            if (id == null)
                throw new ArgumentNullException("id");

            // If no saved row matches, an entry added in this context but not yet saved still
            // counts as existing.
            if (await Context.ProposalSet.AnyAsync(p => p.Id == id.Value && p.IsTemplate == true))
            {
                return true;
            }

            return Context.ChangeTracker.Entries<ProposalData>()
                .Any(p => p.State == EntityState.Added && p.Entity.Id == id.Value);
        }

        public virtual async Task<ProposalTemplate> FindByAsync(EntityId id)
        {
            if (id == null)
                throw new ArgumentNullException("id");

            // Pending added or modified entries take precedence over the database, so callers see
            // unsaved changes. SingleOrDefault throws if two such entries share the id.
            var data = Context.ChangeTracker.Entries<ProposalData>()
                .SingleOrDefault(e => (e.State == EntityState.Added || e.State == EntityState.Modified) && e.Entity.Id == id.Value)?.Entity;

            data ??= await Context.ProposalSet
                .SingleOrDefaultAsync(p => p.Id == id.Value && p.IsTemplate == true);

            if (data == null)
            {
                return null;
            }

            var snapshot = DataHelper.GetProposalTemplateSnapshot(data);
            var template = ProposalTemplate.Factory.CreateFrom(snapshot);

            return template;
        }

        public virtual async Task<bool> CanRenameAsync(EntityId id, TemplateName name)
        {
            if (id == null)
                throw new ArgumentNullException("id");

            if (name == null)
                throw new ArgumentNullException("name");

            // The row with the given id is left out of the check, so a template may keep its
            // current name. For example, template A named "Base" may be renamed to "Base", but not
            // if template B already uses that name.
            return !await Context.ProposalSet
                .AnyAsync(p => p.Name == name.Name && p.Id != id.Value && p.IsTemplate == true);
        }

        /// <summary>
        /// Builds template id, named templateName, from the proposal templateId through the
        /// CreateTemplateFromProposal procedure. Parameters, connection handling and row reading
        /// follow the same steps as Copy.
        /// </summary>
        public async Task<IEnumerable<CreateResult>> CreateFromProposal(EntityId templateId, EntityId id, TemplateName templateName)
		{
			if (templateId == null)
				throw new System.ArgumentNullException("templateId");
			
			if (id == null)
				throw new System.ArgumentNullException("id");
			
			if (templateName == null)
				throw new System.ArgumentNullException("templateName");

			var conn = Context.Database.GetDbConnection();
			using (var cmd = conn.CreateCommand())
			{
				cmd.CommandText = "CreateTemplateFromProposal";
				cmd.CommandType = System.Data.CommandType.StoredProcedure;
				
				cmd.Parameters.Add(CreateDbParameter(cmd, "@ProposalId", templateId.Value));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@TemplateId", id.Value));
				cmd.Parameters.Add(CreateDbParameter(cmd, "@Name", templateName.Name));

				Context.Database.OpenConnection();

				var resultData = new List<CreateResult>();
				var reader = await cmd.ExecuteReaderAsync();
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						resultData.Add(new CreateResult
						               {
							               TemplateId = reader.GetGuid(0),
							               NewId = reader.GetGuid(1),
							               NewName = !reader.IsDBNull(2) ? reader.GetString(2) : null
						               });
					}
				}

				reader.Close();

				return resultData;
			}
		}

        /// <summary>
        /// A null value becomes DBNull.Value so the procedure receives SQL NULL. isNullable only
        /// sets the parameter's IsNullable flag; null is converted either way.
        /// </summary>
        internal static DbParameter CreateDbParameter(DbCommand cmd, string name, object value, bool isNullable = false)
        {
            var default_parameter = cmd.CreateParameter();
            default_parameter.ParameterName = name;
            default_parameter.IsNullable = isNullable;
            default_parameter.Value = value ?? System.DBNull.Value;

            return default_parameter;
        }
    }
}
