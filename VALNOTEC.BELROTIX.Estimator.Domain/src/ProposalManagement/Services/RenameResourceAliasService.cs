/*
 * Renames an alias after the repository confirms the new name is allowed. An unchanged name
 * returns at once without asking the repository.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class RenameResourceAliasService : IRenameResourceAliasService
    {
        private readonly IResourceAliasRepository repository;

        public RenameResourceAliasService(IResourceAliasRepository repository)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        async public Task RenameAsync(ResourceAlias alias, StandardName name)
        {
            if (alias == null)
                throw new ArgumentNullException(nameof(alias));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            if (alias.Name == name) //nothing to do.
                return;

            // The repository decides whether the name is free for this alias. A false answer
            // throws with the requested name, and the alias keeps its old name.
            var canRename = await repository.CanRenameAsync(alias, name);
            if (canRename == false)
                throw new ResourceAliasDuplicatedException(alias, new ResourceAliasVerificationResult(name));

            alias.Rename(name);
        }
    }
}
