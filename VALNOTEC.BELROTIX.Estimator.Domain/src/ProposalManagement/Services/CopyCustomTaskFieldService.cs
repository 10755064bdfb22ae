/*
 * Copies one task custom field definition into a target proposal under a name and position given
 * by the caller, and throws if any check fails. Its collaborators are fetched from the service
 * provider on every call rather than held as fields. Checks run in this order: duplicate name,
 * then a required field against a proposal that already has tasks, then the name validation
 * service. The copy is built only when all of them pass. A text definition brings its list values
 * along, each with a relocated id and its description; any other definition is built as a date
 * definition. The copy is passed to the repository's Create and returned.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CopyCustomTaskFieldService : ICopyCustomTaskFieldService
    {
        private readonly IServiceProvider provider;

        public CopyCustomTaskFieldService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<TaskCustomFieldDefinition> Copy(TaskCustomFieldDefinition sourceField, EntityId targetProposal, string name, byte position)
        {
            if (sourceField is null)
                throw new ArgumentNullException(nameof(sourceField));

            if (targetProposal is null)
                throw new ArgumentNullException(nameof(targetProposal));

            if (name is null)
                throw new ArgumentNullException(nameof(name));

            var repository = provider.GetService<ITaskCustomFieldDefinitionRepository>();
            var taskRepository = provider.GetService<ITaskRepository>();
            var nameValidationService = provider.GetService<IValidateCustomTaskFieldNameService>();
            var relocator = provider.GetService<ProposalRelocator>();

            // The name clash in the target proposal is checked before anything is built, so a call
            // that fails here never reaches the repository's Create.
            if (await repository.ExistsAsync(targetProposal, name))
                throw new DuplicatedCustomTaskFieldException(name);

            // Only a required source field is blocked, and only when the target proposal already
            // has tasks; an optional field is copied either way.
            if (sourceField.Required && await taskRepository.HasTasksAsync(targetProposal))
                throw new InvalidRequiredCustomTaskFieldWhenHavingTasksException(name);

            await nameValidationService.ValidateAsync(targetProposal, name);

            TaskCustomFieldDefinition copy = null;
            if (sourceField.IsText)
            {
                // No id is generated here: the relocator's TaskFields mapping turns the source id
                // into the new id. The same is done for each value through TaskFields.Values.
                copy = TaskCustomFieldDefinition.Factory.CreateTextDefinition(new EntityId(relocator.TaskFields.Relocate(sourceField.Id.Value)), targetProposal, name, sourceField.SortOrder, position, sourceField.Required);
                foreach (var sourceValue in sourceField.GetValues())
                {
                    var targetValue = TaskCustomFieldDefinitionListValue.Factory.Create(new EntityId(relocator.TaskFields.Values.Relocate(sourceValue.Id.Value)), sourceValue.Name);
                    targetValue.UpdateDescription(sourceValue.Description);
                    copy.AddValue(targetValue);
                }
            }
            else
            {
                // The date branch passes no sort order and copies no list values.
                copy = TaskCustomFieldDefinition.Factory.CreateDateDefinition(new EntityId(relocator.TaskFields.Relocate(sourceField.Id.Value)), targetProposal, name, position, sourceField.Required);
            }

            repository.Create(copy);
            return copy;
        }
    }
}
