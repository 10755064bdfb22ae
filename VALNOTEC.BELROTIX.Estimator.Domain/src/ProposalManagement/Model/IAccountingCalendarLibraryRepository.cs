/*
 * Persistence contract for an AccountingCalendarLibrary, looked up by its own id or by proposal
 * id. Reads are asynchronous, while Create, Update and Delete are synchronous void calls.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IAccountingCalendarLibraryRepository : IRepository
    {
        Task<AccountingCalendarLibrary> FindByAsync(EntityId id);

        Task<AccountingCalendarLibrary> FindByProposalAsync(EntityId proposal);

        void Create(AccountingCalendarLibrary library);

        void Update(AccountingCalendarLibrary library);

        void Delete(AccountingCalendarLibrary library);
    }
}
