/*
 * Declares the asynchronous assignment of an accounting calendar to a resource alias.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateResourceAliasAccountingCalendarService
    {
        /// <summary>
        /// The calendar is passed by EntityId, not as an object.
        /// </summary>
        Task UpdateAsync(ResourceAlias alias, EntityId accountingCalendar);
    }
}
