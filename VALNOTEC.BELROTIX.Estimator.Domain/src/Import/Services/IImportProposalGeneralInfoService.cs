/*
 * Builds ProposalGeneralInfo for a proposal id from general and default info, using an
 * AccountingCalendarLibrary.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportProposalGeneralInfoService
    {
        ProposalGeneralInfo Import(ProposalGeneral generalInfo, ProposalDefaultsInfo defaultsInfo,
            EntityId proposalId, AccountingCalendarLibrary calendarLibrary);
    }
}
