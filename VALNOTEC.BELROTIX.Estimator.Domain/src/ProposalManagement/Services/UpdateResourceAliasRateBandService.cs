/*
 * Assigns a rate band from the alias's proposal library to a resource alias, then runs the
 * inherited name identity check. The band is looked up by id, and a missing band throws
 * RateBandNotFoundException. If the band's input type is anything other than Hours and the alias
 * has an accounting calendar, the calendar is cleared first. After this call, a calendar remains
 * only alongside an Hours band.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateResourceAliasRateBandService : BaseResourceAliasIdentityVerificationService, IUpdateResourceAliasRateBandService
    {
        public UpdateResourceAliasRateBandService(IServiceProvider provider) : base(provider) { }

        public async Task UpdateAsync(ResourceAlias alias, Estimator.SharedKernel.ValueObjects.EntityId rateBand)
        {
            if (alias is null)
                throw new ArgumentNullException(nameof(alias));

            if (rateBand is null)
                throw new ArgumentNullException(nameof(rateBand));

            var repository = provider.GetService<IRateBandLibraryRepository>();
            var band = (await repository.FindByProposalAsync(alias.Proposal)).GetRateBandBy(rateBand) ?? throw new RateBandNotFoundException(rateBand);

            if (band.InputType != ResourceInputType.Hours && alias.Identity.AccountingCalendar.HasValue)
                alias.AssignAccountingCalendar(AccountingCalendarInfo.Empty);

            // The alias stores the band id together with its input type, not the band object
            // itself.
            alias.AssignRateBand(RateBandInfo.Create(Estimator.SharedKernel.ValueObjects.NullableId.Create(band.Id), band.InputType));
            await VerifyNameIdentityAsync(alias);
        }
    }
}
