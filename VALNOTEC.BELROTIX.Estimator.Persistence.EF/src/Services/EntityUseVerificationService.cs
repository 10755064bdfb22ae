/*
 * Queries the database to tell whether custom field definitions and their list values are still
 * referenced: local resource fields by alias records, task fields by task field values. Each check
 * builds one query on the shared context and returns the result of AnyAsync or AllAsync.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services
{
    public class EntityUseVerificationService : BaseContextProvider, IEntityUseVerificationService
    {
        public EntityUseVerificationService(EstimatorDatabaseContext context) :
            base(context)
        {
        }

        public async Task<bool> IsLocalResourceCustomFieldDefinitionUsedInAnyAlias(LocalResourceCustomField definition)
        {
            // Matches the field by both proposal and id, so a definition whose proposal differs
            // from the stored row yields false. The result is true only when some alias row points
            // at this field.
            return await Context.LocalResourceCustomFieldSet
                    .Include(d => d.AliasInfos).AnyAsync(d => d.ProposalDataId == definition.Proposal.Value &&
                                                              d.Id == definition.Id.Value &&
                                                              d.AliasInfos.Any(v => v.LocalResourceCustomFieldId == definition.Id.Value));
        }

        public async Task<bool> IsLocalResourceCustomFieldValueUsedInAnyAlias(LocalResourceCustomField definition, LocalResourceCustomFieldValue value)
        {
            // Uses the same scope as the definition check, but is true when an alias of this field
            // refers to the given value id.
            return await Context.LocalResourceCustomFieldSet
                    .Include(d => d.AliasInfos).AnyAsync(d => d.ProposalDataId == definition.Proposal.Value &&
                                                              d.Id == definition.Id.Value &&
                                                              d.AliasInfos.Any(v => v.LocalResourceCustomFieldValueId == value.Id.Value));
        }

        public async Task<bool> IsTaskCustomFieldDefinitionUsedInAllTasks(TaskCustomFieldDefinition definition)
        {
            // Single runs synchronously and throws unless exactly one definition row has this id.
            // The stored proposal id then scopes the task query.
            var proposalId =
                Context.TaskCustomFieldDefinitionSet.Single(d =>
                    d.Id == definition.Id.Value).ProposalDataId;
            // AllAsync is true when every task in the proposal's breakdown structures has a value
            // for this definition. It is also true when the proposal has no tasks.
            return await Context.TaskSet
                    .Include(t => t.TaskCustomFieldValues)
                    .Include(t => t.ProposalBreakdownStructure)
                    .Where(t => t.ProposalBreakdownStructure.ProposalDataId == proposalId)
                    .AllAsync(t => t.TaskCustomFieldValues.Any(v => v.TaskCustomFieldDefinitionId == definition.Id.Value));
        }

        public async Task<bool> IsTaskCustomFieldDefinitionUsedInAnyTask(TaskCustomFieldDefinition definition)
        {
            return await Context.TaskCustomFieldDefinitionSet
                    .Include(d => d.FieldValues)
                    .AnyAsync(d => d.Id == definition.Id.Value && d.FieldValues.Any(v => v.TaskCustomFieldDefinitionId == definition.Id.Value));
        }

        public async Task<bool> IsTaskCustomFieldValueUsedInAnyTask(TaskCustomFieldDefinition definition, TaskCustomFieldDefinitionListValue value)
        {
            return await Context.TaskCustomFieldDefinitionSet
                    .Include(d => d.FieldValues)
                    .AnyAsync(d => d.Id == definition.Id.Value && d.FieldValues.Any(v => v.TaskCustomFieldDefinitionListValueId == value.Id.Value));
        }
    }
}
