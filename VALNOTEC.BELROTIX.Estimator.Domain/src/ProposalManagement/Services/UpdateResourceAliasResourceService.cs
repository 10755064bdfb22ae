/*
 * Assigns a library resource to a resource alias, storing the resource's id and input type, then
 * runs the inherited name identity check. The resource is looked up by id in the library for the
 * alias's proposal, and a miss throws ResourceNotFoundException.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateResourceAliasResourceService : BaseResourceAliasIdentityVerificationService, IUpdateResourceAliasResourceService
    {
        public UpdateResourceAliasResourceService(IServiceProvider provider) : base(provider) { }

        public async Task UpdateAsync(ResourceAlias alias, EntityId resource)
        {
            if (alias is null)
                throw new ArgumentNullException(nameof(alias));

            if (resource is null)
                throw new ArgumentNullException(nameof(resource));

            var repository = provider.GetService<IResourceLibraryRepository>();
            var source = (await repository.FindByProposalAsync(alias.Proposal)).GetResourceBy(resource) ?? throw new ResourceNotFoundException(resource);
            // The accounting calendar is cleared only when three things hold: the alias has no
            // rate band, the resource's input type is not Hours, and a calendar is set. If a rate
            // band is present, the calendar is left as it is here.
            if (!alias.Identity.RateBand.HasValue && source.InputType != ResourceInputType.Hours && alias.Identity.AccountingCalendar.HasValue)
                alias.AssignAccountingCalendar(AccountingCalendarInfo.Empty);

            alias.Assign(ResourceInfo.Create(NullableId.Create(source.Id), source.InputType));
            await VerifyNameIdentityAsync(alias);
        }
    }
}
