/*
 * Renames a task custom field definition after two checks, in this order. First, the repository
 * must allow the name within the definition's proposal, or DuplicatedCustomTaskFieldException is
 * thrown. Second, the injected name validator runs; ValidateCustomTaskFieldNameService in this
 * document rejects names that clash with the proposal's PBS or task-id names. Only when both pass
 * is the name changed on the definition object. Storing the change is left to the caller.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using System;
    using System.Threading.Tasks;
    using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
    using Task = System.Threading.Tasks.Task;

    /// <summary>Defines the <see cref="RenameTaskCustomFieldService" /></summary>
    public sealed class RenameTaskCustomFieldService : IRenameTaskCustomFieldService
    {
        /// <summary>Defines the repository</summary>
        private readonly ITaskCustomFieldDefinitionRepository repository;

        /// <summary>Defines the nameValidation</summary>
        private readonly IValidateCustomTaskFieldNameService nameValidation;

        /// <summary>Initializes a new instance of the <see cref="RenameTaskCustomFieldService"/> class.</summary>
        /// <param name="repository">The repository<see cref="ITaskCustomFieldDefinitionRepository"/></param>
        /// <param name="nameValidation">The nameValidation<see cref="IValidateCustomTaskFieldNameService"/></param>
        /// <returns>The <see cref="{RenameTaskCustomFieldService}"/></returns>
        public RenameTaskCustomFieldService(ITaskCustomFieldDefinitionRepository repository, IValidateCustomTaskFieldNameService nameValidation)
        {
            if (repository == null)
                throw new ArgumentNullException(nameof(repository));

            if (nameValidation == null)
                throw new ArgumentNullException(nameof(nameValidation));

            this.repository = repository;
            this.nameValidation = nameValidation;
        }
        /// <summary>The RenameAsync</summary>
        /// <param name="definition">The definition<see cref="TaskCustomFieldDefinition"/></param>
        /// <param name="name">The name<see cref="TaskCustomFieldName"/></param>
        /// <returns>The <see cref="Task"/></returns>
        public async Task RenameAsync(TaskCustomFieldDefinition definition, TaskCustomFieldName name)
        {
            if (definition is null)
                throw new ArgumentNullException(nameof(definition));

            if (name is null)
                throw new ArgumentNullException(nameof(name));

            // The definition's own id is passed along with its proposal and the new name, so the
            // repository can tell which definition is being renamed.
            var canRename = await this.repository.CanRenameAsync(definition.Proposal, definition.Id, name);
            if (!canRename)
                throw new DuplicatedCustomTaskFieldException(name);

            // Because the duplicate check runs first, a name that is both taken and reserved is
            // reported as a duplicate.
            await nameValidation.ValidateAsync(definition.Proposal, name);

            // This is reached only when no check threw, so a failed rename leaves the definition's
            // name unchanged.
            definition.Rename(name);
        }
    }
}
