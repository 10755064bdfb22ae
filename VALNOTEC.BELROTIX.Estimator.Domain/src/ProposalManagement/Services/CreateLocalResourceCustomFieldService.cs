/*
 * Builds a new local resource custom field for a proposal or a proposal template after a chain of
 * checks, resolving each repository from the injected service provider at call time. CreateAsync
 * rejects null arguments and then calls ValidateIdAsync to confirm the owner exists. It then
 * checks the name against existing custom fields and, for proposals only, against the source
 * resource field library, and finally caps the field count. The entity is returned to the caller
 * without being handed to a repository here.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    ///<inheritdoc cref="ICreateLocalResourceCustomFieldService"/>
    public sealed class CreateLocalResourceCustomFieldService : ICreateLocalResourceCustomFieldService
    {
        /// <summary>
        /// Cap on custom fields per owner; CreateAsync refuses to create once the repository
        /// already reports this many.
        /// </summary>
        private const byte limitCount = 100;
        private readonly IServiceProvider provider;

        ///<inheritdoc cref="ICreateLocalResourceCustomFieldService(IServiceProvider)"/>
        public CreateLocalResourceCustomFieldService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        ///<inheritdoc />
        public async Task<LocalResourceCustomField> CreateAsync(EntityId proposal, LocalResourceCustomFieldName name, LocalResourceCustomFieldSortOrder sortOrder, bool isProposal = true)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            // The owner check runs before any custom field lookup, so a missing proposal or
            // template surfaces as a not-found exception rather than a duplicate or limit error.
            await ValidateIdAsync(proposal, isProposal);


            var repository = provider.GetService<ILocalResourceCustomFieldRepository>();
            if (await repository.ExistsAsync(proposal, name))
            {
                throw new DuplicatedCustomResourceFieldException(name);
            }
            if (isProposal)
            {
                // Template-owned fields skip this step; only a proposal's source resource library
                // is searched for a standard field with the same name.
                var sourceResourceLibrary = await provider.GetService<IResourceFieldLibraryRepository>().FindByProposalAsync(proposal);
                if (sourceResourceLibrary.GetResourceFieldBy(new SharedKernel.ValueObjects.StandardName(name.Value)) != null)
                {
                    throw new CustomResourceFieldNameExistsAsSourceResourceFieldNameException(name);
                }
            }

            var resourceCount = await repository.GetResourceCountAsync(proposal);
            // With a count of 99 the check passes and the new field receives 100 from the
            // pre-increment below; with a count of 100 the limit exception is thrown.
            if (resourceCount >= limitCount)
            {
                throw new CustomResourceFieldLimitException();
            }

            LocalResourceCustomField entity = LocalResourceCustomField.Factory.Create(EntityId.NextId(), proposal, name, sortOrder, ++resourceCount);
            return entity;
        }

        ///<summary>
        ///Valida proposta
        ///</summary>
        ///<param name="entityId">Id proposta</param>
        ///<param name="isProposal">True para proposta</param>
        ///<exception cref="ProposalNotFoundException"></exception>
        ///<exception cref="ProposalTemplateNotFoundException"></exception>
        private async Task ValidateIdAsync(EntityId entityId, bool isProposal)
        {
            // The flag picks which repository decides existence, so the same id is checked as a
            // proposal or as a template, never both.
            if (isProposal)
            {
                if (!await provider.GetService<IProposalRepository>().ExistsAsync(entityId))
                {
                    throw new ProposalNotFoundException(entityId);
                }
            }
            else
            {
                if (!await provider.GetService<IProposalTemplateRepository>().ExistsAsync(entityId))
                {
                    throw new ProposalTemplateNotFoundException(entityId);
                }
            }
        }
    }
}
